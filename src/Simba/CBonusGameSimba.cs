/// <summary>
/// Passes four CSlotMachineSimba members and its BonusBackgroundGroup to the base Init.
/// </summary>
public class CBonusGameSimba : CBonusGame
{
	public void Init (CSlotMachineSimba _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup);
	}
}
