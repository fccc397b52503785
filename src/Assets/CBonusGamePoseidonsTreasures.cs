/// <summary>
/// Hands this slot's bonus callbacks to the expanding-symbol free spins, with ST_WILD as the symbol
/// excluded from the random pick.
/// </summary>
public class CBonusGamePoseidonsTreasures : CBonusGameExpanding<ESymbolTypePoseidonsTreasures>
{
	public void Init (CSlotMachinePoseidonsTreasures _Slot)
	{
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup,
			_Slot.SetBonusIconType, _Slot.LoadSymbolInBonusReel, _Slot.RestoreSymbolInBonusReel, ESymbolTypePoseidonsTreasures.ST_WILD);
	}
}
