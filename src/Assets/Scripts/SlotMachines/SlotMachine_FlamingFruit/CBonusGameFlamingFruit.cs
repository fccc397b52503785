/// <summary>
/// Plain free spins; with a null reel switcher, the reels stay unchanged.
/// </summary>
public class CBonusGameFlamingFruit : CBonusGame
{
	public void Init (CSlotMachineFlamingFruit _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, null, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup);
	}
}
