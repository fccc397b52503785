/// <summary>
/// Wires the gamble's card, result and hide events to this slot's handlers.
/// </summary>
public class CRiskGameWildNightHunter : CRiskGame
{
	public void Init (CSlotMachineWildNightHunter _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
