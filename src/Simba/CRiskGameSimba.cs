/// <summary>
/// Passes four CSlotMachineSimba members to the base risk game's Init.
/// </summary>
public class CRiskGameSimba : CRiskGame
{
	public void Init (CSlotMachineSimba _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
