/*
 * Declares delegate types whose signatures match float power, PlayerPrefs-style string get, get
 * with a default, set, has-key, delete and save, and URL escaping, together with a local
 * RuntimePlatform enum.
 */
namespace BriroRex.UnityMocks {
    public delegate float MathfPowDelegate(float f, float p);
    public delegate string PlayerPrefsGetStringDelegate(string key);
    public delegate string PlayerPrefsGetStringWithDefaultDelegate(string key, string defaultValue);
    public delegate void PlayerPrefsSaveDelegate();
    public delegate void PlayerPrefsSetStringDelegate(string key, string value);
    public delegate bool PlayerPrefsHasKeyDelegate(string key);
    public delegate void PlayerPrefsDeleteKeyDelegate(string key);
    public delegate string WWWEscapeUrlDelegate(string s);

    /// <summary>
    /// Members take implicit values in order, OSXEditor 0 through WP8Player 14, so inserting one
    /// renumbers every member after it.
    /// </summary>
    public enum RuntimePlatform {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        OSXDashboardPlayer,
        WindowsWebPlayer,
        WiiPlayer,
        WindowsEditor,
        IPhonePlayer,
        XBOX360,
        PS3,
        Android,
        NaCl,
        FlashPlayer,
        WP8Player
    }
}
