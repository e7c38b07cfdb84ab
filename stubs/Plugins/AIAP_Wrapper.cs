// Stands in for the maker's native plugin wrapper AIAP_Wrapper (purchases through the store): see README.md. Billing answers unpaid.
using Zenmetor.Plugins.AInAppPurchase;

public class AIAP_Wrapper
{
    private static AIAP_Wrapper _instance;

    public static AIAP_Wrapper Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AIAP_Wrapper();
            return _instance;
        }
    }

    /// <summary>Asks the store for its prices; there is no store to answer.</summary>
    public void QueryStoreItems()
    {
    }

    /// <summary>Asks the store for what was bought before; nothing ever was.</summary>
    public void QueryOwnedItems()
    {
    }

    /// <summary>Nothing can be paid here, so every purchase fails.</summary>
    public void RequestPurchase(string productId)
    {
        AInAppPurchase.RaisePurchaseFailed(productId);
    }

    /// <summary>The name the store gives a subscription; no store renames it here.</summary>
    public string ShortenedSubName(string productId)
    {
        return productId;
    }

    public void LaunchRateGame()
    {
    }

    public void LauchGetMoreGames()
    {
    }
}
