/// <summary>
/// Passes this slot's callbacks and bonus background group to the shared bonus game setup.
/// </summary>
public class CBonusGameWildNightHunter : CBonusGame
{
	public void Init (CSlotMachineWildNightHunter _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup);
	}
}
