/// <summary>
/// Three risk outcomes in rising order: lost 0, dead heat 1, won 2.
/// </summary>
public enum ERiskResult
{
	RR_Lost = 0,
	RR_DeadHeat,
	RR_Won,
}
