// Stands in for the maker's native integrity plugin (Integrity: rooted device, signed binary): see README.md.
/// <summary>
/// The device checks of the Android build. Here there is no rooted Android device, and no signed
/// package whose signature could be verified, so the binary is never vouched for.
/// </summary>
public static class Integrity
{
    public static bool IsJailbroken()
    {
        return false;
    }

    public static bool IsTrusted()
    {
        return false;
    }
}
