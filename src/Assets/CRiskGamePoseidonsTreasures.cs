/// <summary>
/// Connects the risk game to this slot's card, finish, hide and win callbacks.
/// </summary>
public class CRiskGamePoseidonsTreasures : CRiskGame
{
	public void Init (CSlotMachinePoseidonsTreasures _Slot)
	{
		Init (_Slot.OnRiskGameCardSelected, _Slot.OnRiskGameFinished, _Slot.OnRiskGameHided, _Slot.GetWinSum);
	}
}
