// Stands in for the maker's native plugin wrapper ANM_Wrapper (local device notifications): see README.md. No device shows them.
using System.Collections.Generic;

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

    /// <summary>The notifications scheduled so far: seconds from when each was scheduled, and its message.</summary>
    public readonly List<KeyValuePair<int, string>> Scheduled = new List<KeyValuePair<int, string>>();

    /// <summary>Schedules a notification; there is no device to post it on, so it is only kept.</summary>
    public void SendNotificationSecsFromNow(int seconds, string message, string title)
    {
        Scheduled.Add(new KeyValuePair<int, string>(seconds, message));
    }

    /// <summary>Cancels every notification scheduled so far.</summary>
    public void ClearAllNotifications()
    {
        Scheduled.Clear();
    }
}
