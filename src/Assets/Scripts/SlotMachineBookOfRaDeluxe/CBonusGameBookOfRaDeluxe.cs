/// <summary>
/// Hands this slot's bonus callbacks to the expanding-symbol free spins, so each bonus picks a
/// random symbol other than ST_WILD.
/// </summary>
public class CBonusGameBookOfRaDeluxe : CBonusGameExpanding<ESymbolTypeBookOfRaDeluxe>
{
	public void Init (CSlotMachineBookOfRaDeluxe _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup,
			_Slot.SetBonusIconType, _Slot.LoadSymbolInBonusReel, _Slot.RestoreSymbolInBonusReel, ESymbolTypeBookOfRaDeluxe.ST_WILD);
	}
}
