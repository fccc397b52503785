/// <summary>
/// CSymbol bound to ESymbolTypeSimba, adding no members of its own.
/// </summary>
public class CSymbolSimba : CSymbol<ESymbolTypeSimba>
{
}
