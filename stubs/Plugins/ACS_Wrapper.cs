// Stands in for the maker's native plugin wrapper ACS_Wrapper (customer support): see README.md. No support service answers.
public class ACS_Wrapper
{
    private static ACS_Wrapper _instance;

    public static ACS_Wrapper Instance
    {
        get
        {
            if (_instance == null)
                _instance = new ACS_Wrapper();
            return _instance;
        }
    }

    /// <summary>Unread answers from support; the game clears it after opening support.</summary>
    public int NotificationCount { get; set; }

    public void SetUserID()
    {
    }

    public void SetUserData(string key, string value)
    {
    }

    public void LaunchCustomerCare()
    {
    }
}
