/// <summary>
/// This slot's symbol types: ST_INVALID is -1 and the rest count up from 0.
/// </summary>
public enum ESymbolTypePoseidonsTreasures
{
	ST_INVALID = -1,
	ST_WILD = 0,
	ST_TEN,
	ST_JACK,
	ST_QUEEN,
	ST_KING,
	ST_ACE,
	ST_SHELL,
	ST_SEAHORSE,
	ST_TRIDENT,
	ST_MERMAID,
}
