/// <summary>
/// Holds a server base address in a static field that any code can reassign.
/// </summary>
public class Setting 
{
    public static string ServerUrl = "http://slotapi.promo-server.example/crosspromo/";
}
