/// <summary>
/// Two pay-line checking directions, left-to-right numbered zero.
/// </summary>
public enum ECheckPayLinesType
{
	CPLT_FromLeftToRight = 0,
	CPLT_FromRightToLeft,
}
