/// <summary>
/// Values index the pays array, so ST_NINE to ST_SCATTER run from 0 to 12 with no gaps.
/// </summary>
public enum ESymbolTypeWildNightHunter
{
	ST_INVALID = -1,
	ST_NINE = 0,
	ST_TEN,
	ST_JACK,
	ST_QUEEN,
	ST_KING,
	ST_ACE,
	ST_OWL,
	ST_WOLF,
	ST_BEAR,
	ST_HUNTER,
	ST_MOON,
	ST_WILD = 11,
	ST_SCATTER,
}
