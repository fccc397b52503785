/// <summary>
/// Binds a reel to its index and this slot's symbol callbacks, passing ST_SCATTER to the base.
/// </summary>
public class CReelDolphinAndPearls : CReel<CSymbolDolphinAndPearls, ESymbolTypeDolphinAndPearls>
{
	public void Init (CSlotMachineDolphinAndPearls _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeDolphinAndPearls.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
