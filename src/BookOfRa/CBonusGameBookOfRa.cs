/// <summary>
/// Wires this slot's callbacks into the expanding free spins; ST_WILD is the book, so it is never
/// picked to expand.
/// </summary>
public class CBonusGameBookOfRa : CBonusGameExpanding<ESymbolTypeBookOfRa>
{
	public void Init (CSlotMachineBookOfRa _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup,
			_Slot.SetBonusIconType, _Slot.LoadSymbolInBonusReel, _Slot.RestoreSymbolInBonusReel, ESymbolTypeBookOfRa.ST_WILD);
	}
}
