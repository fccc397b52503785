/// <summary>
/// Each non-negative value indexes the slot's symbol pays, through CSymbol's lookup.
/// </summary>
public enum ESymbolTypeGryphonTreasuresDeluxe
{
	ST_INVALID = -1,
	ST_NINE = 0,
	ST_TEN,
	ST_JACK,
	ST_QUEEN,
	ST_KING,
	ST_ACE,
	ST_RING,
	ST_CHALICE,
	ST_CROWN,
	ST_CASTLE,
	ST_KNIGHT,
	ST_WILD = 11,
	ST_SCATTER,
}
