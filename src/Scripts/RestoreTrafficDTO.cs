/// <summary>
/// Wraps a single long credits value, which defaults to zero when unset.
/// </summary>
public class RestoreTrafficDTO
{
    public long credits
    {
        get;
        set;
    }
}
