// Stands in for the maker's native plugin wrapper AStore (GWalletHelper): see README.md. The wallet never holds a balance.
using UnityEngine;

public static class GWalletHelper
{
    public static void Init(GameObject callbackReceiver, string userId)
    {
    }

    public static int GetBalance()
    {
        return 0;
    }

    public static void ConsumeBalance()
    {
    }
}
