// Stands in for the maker's native plugin wrapper AStore (GWallet, the store's wallet): see README.md.
/// <summary>The wallet account; nobody is signed in to it.</summary>
public static class GWallet
{
    public static string m_UserId = string.Empty;
}
