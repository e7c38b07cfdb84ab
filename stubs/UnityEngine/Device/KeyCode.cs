// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        A = 97,
        D = 100,
        J = 106,
        P = 112,
        S = 115,
        U = 117,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }
}
