/// <summary>
/// Wires the gamble's card, result and hide events to this slot's handlers.
/// </summary>
public class CRiskGameLuckyLadysCharm : CRiskGame
{
	public void Init (CSlotMachineLuckyLadysCharm _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
