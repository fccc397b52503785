/// <summary>
/// This slot's symbol, typed by its own enum; it adds nothing.
/// </summary>
public class CSymbolBookOfRaDeluxe : CSymbol<ESymbolTypeBookOfRaDeluxe>
{
}
