/// <summary>
/// A reel cell typed by ESymbolTypeGryphonTreasuresDeluxe; CSymbol supplies all behaviour.
/// </summary>
public class CSymbolGryphonTreasuresDeluxe : CSymbol<ESymbolTypeGryphonTreasuresDeluxe>
{
}
