/// <summary>
/// Two effect kinds: grayscale zero, darkening one.
/// </summary>
public enum EEffectType
{
	ET_Grayscale = 0,
	ET_Darkening,
}
