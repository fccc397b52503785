/// <summary>
/// Pairs a symbol with its reel index and its index within that reel.
/// </summary>
public class CSymbolSlot13WithPos
{
	public CSymbolSlot13 Symbol;
	public int ReelIndex;
	public int SymbolIndex;

	public CSymbolSlot13WithPos (CSymbolSlot13 _Symbol, int _ReelIndex, int _SymbolIndex)
	{
		Symbol = _Symbol;
		ReelIndex = _ReelIndex;
		SymbolIndex = _SymbolIndex;
	}
}
