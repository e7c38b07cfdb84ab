/*
 * Price details for a store item: main and secondary currency and price, new prices, IAP id, and
 * level and clan-level locks and requirements.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface IStoreItemPriceInfoProvider
	{
	    string GetMainPriceCurrency();
	    string GetSecondaryPriceCurrency();
		string GetIAPId();
	    long GetMainPrice();
	    long GetSecondaryPrice();
	    long GetNewMainPrice();
	    long GetNewSecondaryPrice();
	    int GetLevelLock();
		int GetSecondaryPriceClanLevelLock();
	    int GetRequiredLevel();
		int GetRequiredClanLevel();
	}
}
