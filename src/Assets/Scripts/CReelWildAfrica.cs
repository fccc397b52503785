/// <summary>
/// Binds a reel to its index and this slot's symbol callbacks, passing ST_SCATTER to the base.
/// </summary>
public class CReelWildAfrica : CReel<CSymbolWildAfrica, ESymbolTypeWildAfrica>
{
	public void Init (CSlotMachineWildAfrica _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeWildAfrica.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
