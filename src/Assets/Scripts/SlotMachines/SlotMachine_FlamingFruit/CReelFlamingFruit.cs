/// <summary>
/// Binds a reel to its index and this slot's symbol callbacks, passing ST_SCATTER to the base.
/// </summary>
public class CReelFlamingFruit : CReel<CSymbolFlamingFruit, ESymbolTypeFlamingFruit>
{
	public void Init (CSlotMachineFlamingFruit _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeFlamingFruit.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
