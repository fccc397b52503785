/// <summary>
/// Gives the risk game this slot's callbacks and win sum.
/// </summary>
public class CRiskGameBookOfRa : CRiskGame
{
	public void Init (CSlotMachineBookOfRa _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
