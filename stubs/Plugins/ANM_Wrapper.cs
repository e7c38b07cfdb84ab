// Stands in for the maker's native plugin wrapper ANM_Wrapper (local device notifications): see README.md. No device shows them.
public class ANM_Wrapper
{
    private static ANM_Wrapper _instance;

    public static ANM_Wrapper Instance
    {
        get
        {
            if (_instance == null)
                _instance = new ANM_Wrapper();
            return _instance;
        }
    }

    public static void Init(bool startService)
    {
        if (_instance == null)
            _instance = new ANM_Wrapper();
    }

    /// <summary>Whether the player lets the game post notifications.</summary>
    public bool Enable { get; set; }

    /// <summary>Schedules a notification; there is no device to post it on.</summary>
    public void SendNotificationSecsFromNow(int seconds, string message, string title)
    {
    }
}
