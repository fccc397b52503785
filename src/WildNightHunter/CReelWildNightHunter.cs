/// <summary>
/// Sets up a reel with this game's scatter type and the slot's symbol callbacks.
/// </summary>
public class CReelWildNightHunter : CReel<CSymbolWildNightHunter, ESymbolTypeWildNightHunter>
{
	public void Init (CSlotMachineWildNightHunter _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeWildNightHunter.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
