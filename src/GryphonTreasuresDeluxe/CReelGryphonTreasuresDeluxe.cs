/// <summary>
/// Wires a reel to this slot's symbol callbacks; ST_SCATTER is what scatter-free spin offsets
/// avoid.
/// </summary>
public class CReelGryphonTreasuresDeluxe : CReel<CSymbolGryphonTreasuresDeluxe, ESymbolTypeGryphonTreasuresDeluxe>
{
	public void Init (CSlotMachineGryphonTreasuresDeluxe _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
