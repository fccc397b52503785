/// <summary>
/// Kind of win; WT_SCATTER marks scatter wins, and WT_BONUS replays its sound each pass.
/// </summary>
public enum EWonType
{
	WT_BASE = 0,
	WT_EXTRA,
	WT_SCATTER,
	WT_BONUS,
}
