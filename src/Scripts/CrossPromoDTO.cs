/// <summary>
/// Groups cross-promotion values as auto-properties with no logic; unset strings stay null and
/// unset numbers stay zero.
/// </summary>
public class CrossPromoDTO
{
    public string banner_url
    {
        get;
        set;
    }
    
    public string store_url
    {
        get;
        set;
    }
    
    public int connect_id
    {
        get;
        set;
    }
    
    public int crosspromo_id
    {
        get;
        set;
    }

    /// <summary>
    /// Typed long, wider than the int identifiers above.
    /// </summary>
    public long crosspromo_log_id
    {
        get;
        set;
    }

    public long add_credits_of_install
    {
        get;
        set;
    }
}
