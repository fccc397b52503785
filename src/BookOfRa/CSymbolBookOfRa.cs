/// <summary>
/// A reel cell typed by ESymbolTypeBookOfRa; CSymbol supplies all behaviour.
/// </summary>
public class CSymbolBookOfRa : CSymbol<ESymbolTypeBookOfRa>
{
}
