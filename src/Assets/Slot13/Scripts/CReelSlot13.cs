/// <summary>
/// Binds a reel to its index and the slot's symbol callbacks, passing ST_SCATTER.
/// </summary>
public class CReelSlot13 : CReel<CSymbolSlot13, ESymbolTypeSlot13>
{
	public void Init (CSlotMachineSlot13 _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeSlot13.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
