/// <summary>
/// A reel cell typed by ESymbolTypeDolphinAndPearlsDeluxe; CSymbol supplies all behaviour.
/// </summary>
public class CSymbolDolphinAndPearlsDeluxe : CSymbol<ESymbolTypeDolphinAndPearlsDeluxe>
{
}
