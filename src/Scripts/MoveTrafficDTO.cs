/// <summary>
/// Holds traffic-redirect values as auto-properties with no checks or derived values.
/// </summary>
public class MoveTrafficDTO
{
    /// <summary>
    /// Stored as int rather than bool; no values are enforced here.
    /// </summary>
    public int is_banned
    {
        get;
        set;
    }
    
    public string link_app_name
    {
        get;
        set;
    }
    
    public string link_store_url
    {
        get;
        set;
    }
    
    public string lang_title
    {
        get;
        set;
    }

    public string lang_desc
    {
        get;
        set;
    }

    public string lang_open
    {
        get;
        set;
    }
}
