/// <summary>
/// Binds a reel to its index and this slot's symbol callbacks, passing ST_WILD to the base.
/// </summary>
public class CReelBookOfRaDeluxe : CReel<CSymbolBookOfRaDeluxe, ESymbolTypeBookOfRaDeluxe>
{
	public void Init (CSlotMachineBookOfRaDeluxe _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeBookOfRaDeluxe.ST_WILD, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
