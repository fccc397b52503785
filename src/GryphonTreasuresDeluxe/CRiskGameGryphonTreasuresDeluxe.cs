/// <summary>
/// Connects the risk game to this slot's card, finish and hide callbacks.
/// </summary>
public class CRiskGameGryphonTreasuresDeluxe : CRiskGame
{
	public void Init (CSlotMachineGryphonTreasuresDeluxe _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
