/// <summary>
/// CSymbol bound to ESymbolTypeWildNightHunter, adding no members of its own.
/// </summary>
public class CSymbolWildNightHunter : CSymbol<ESymbolTypeWildNightHunter>
{
}
