/// <summary>
/// Binds CSymbol to this game's symbol enum, adding nothing.
/// </summary>
public class CSymbolLuckyLadysCharm : CSymbol<ESymbolTypeLuckyLadysCharm>
{
}
