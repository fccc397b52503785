/// <summary>
/// Connects the plain free spins to this slot's callbacks and bonus background.
/// </summary>
public class CBonusGamePharaohsGold2 : CBonusGame
{
	public void Init (CSlotMachinePharaohsGold2 _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup);
	}
}
