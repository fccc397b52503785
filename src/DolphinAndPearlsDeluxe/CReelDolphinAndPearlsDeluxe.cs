/// <summary>
/// Wires a reel to this slot's symbol callbacks; ST_SCATTER is what scatter-free spin offsets
/// avoid.
/// </summary>
public class CReelDolphinAndPearlsDeluxe : CReel<CSymbolDolphinAndPearlsDeluxe, ESymbolTypeDolphinAndPearlsDeluxe>
{
	public void Init (CSlotMachineDolphinAndPearlsDeluxe _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
