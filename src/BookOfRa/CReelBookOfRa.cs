/// <summary>
/// Wires a reel to its slot's symbol callbacks, with ST_WILD as scatter.
/// </summary>
public class CReelBookOfRa : CReel<CSymbolBookOfRa, ESymbolTypeBookOfRa>
{
	public void Init (CSlotMachineBookOfRa _Slot, int _ReelIndex)
	{
		Init (_ReelIndex, ESymbolTypeBookOfRa.ST_WILD, _Slot.OnSymbolFinished, _Slot.OnSymbolStopped);
	}
}
