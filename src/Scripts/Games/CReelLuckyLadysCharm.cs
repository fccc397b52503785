/// <summary>
/// Sets up a reel with this game's scatter type and the slot's symbol callbacks.
/// </summary>
public class CReelLuckyLadysCharm : CReel<CSymbolLuckyLadysCharm, ESymbolTypeLuckyLadysCharm>
{
	public void Init (CSlotMachineLuckyLadysCharm _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeLuckyLadysCharm.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
