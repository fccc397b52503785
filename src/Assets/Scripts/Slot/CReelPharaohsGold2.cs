/// <summary>
/// Binds a reel to its index and this slot's symbol callbacks, passing ST_SCATTER to the base.
/// </summary>
public class CReelPharaohsGold2 : CReel<CSymbolPharaohsGold2, ESymbolTypePharaohsGold2>
{
	public void Init (CSlotMachinePharaohsGold2 _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypePharaohsGold2.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
