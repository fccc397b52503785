/// <summary>
/// Plain free spins, wired to this slot's panel, reel, count and win callbacks.
/// </summary>
public class CBonusGameDolphinAndPearlsDeluxe : CBonusGame
{
	public void Init (CSlotMachineDolphinAndPearlsDeluxe _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup);
	}
}
