/// <summary>
/// Binds a reel to its index and this slot's symbol callbacks, passing ST_WILD to the base.
/// </summary>
public class CReelPoseidonsTreasures : CReel<CSymbolPoseidonsTreasures, ESymbolTypePoseidonsTreasures>
{
	public void Init (CSlotMachinePoseidonsTreasures _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypePoseidonsTreasures.ST_WILD, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
