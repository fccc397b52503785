/// <summary>
/// Inits the base reel with its index, ESymbolTypeSimba.ST_SCATTER and two slot members.
/// </summary>
public class CReelSimba : CReel<CSymbolSimba, ESymbolTypeSimba>
{
	public void Init (CSlotMachineSimba _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeSimba.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
