/*
 * A store plate for refilling challenges. It initialises itself in Start with the refill item and
 * can be bought only when no challenges are left for today.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ChallengesItemPlate : PurchasableItemPlate
    {
        protected override bool CanBePurchased
        {
            get
            {
                // Remaining challenges are the daily allowance minus today's count. For example, 5
                // per day with 5 played gives 0, which allows the purchase. Any other value,
                // including a negative one, blocks it.
                return GetAmount() == 0;
            }
        }

        protected override void Start()
        {
            base.Start();
            Init(Env.play.GetRefillChallengesItem(), -1);
        }

        protected override void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion)
        {
            // Buying recharges the challenges before the base purchase handling runs.
            Env.play.BuyAndRechargeChallenges(storeItem, currency, price, withConversion);
            base.Buy(storeItem, currency, price, withConversion);
        }

        int GetAmount()
        {
            return Env.play.rules.consts.challengePerDay -
                Env.play.rules.gameState.PlayerData.ChallengesTodayCount;
        }
    }
}
