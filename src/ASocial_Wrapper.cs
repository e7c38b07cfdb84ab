// Stands in for the maker's native plugin wrapper ASocial_Wrapper (sign-in services): see README.md.
/// <summary>
/// Holds the game's sign-in services manager. Created on first use, when it starts the manager
/// (its first SignIn initializes it and hooks it to the plugins' handlers); the services behind it
/// (Play Games, Facebook) have nobody signed in.
/// </summary>
public class ASocial_Wrapper
{
    private static ASocial_Wrapper _instance;

    public AndroidGameServicesManager AndroidGameServices { get; private set; }

    public static ASocial_Wrapper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ASocial_Wrapper();
                _instance.AndroidGameServices = new AndroidGameServicesManager();
                _instance.AndroidGameServices.SignIn();
            }
            return _instance;
        }
    }
}
