/// <summary>
/// Connects the risk game to this slot's card, finish, hide and win callbacks.
/// </summary>
public class CRiskGameFlamingFruit : CRiskGame
{
	public void Init (CSlotMachineFlamingFruit _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
