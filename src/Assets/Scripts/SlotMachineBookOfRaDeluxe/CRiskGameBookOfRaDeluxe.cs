/// <summary>
/// Connects the risk game to this slot's card, finish, hide and win callbacks.
/// </summary>
public class CRiskGameBookOfRaDeluxe : CRiskGame
{
	public void Init (CSlotMachineBookOfRaDeluxe _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
