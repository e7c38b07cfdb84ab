/*
 * Fills one bank offer plate and handles its buy button. Init sets up either a free card or a paid
 * plate. For a free card it shows the free text and a fixed gold pack icon. For a paid plate it
 * reads the IAP's store item for amount, price and icon, then sets the popular, sale, bonus and
 * reward badges. Purchase later branches on the label text that Init wrote. Free cards open an
 * offer wall. Paid plates check reachability and then pass the IAP, the shown price and the reward
 * badge state to the callback stored by Init.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Localization;
using Zenmetor.Plugins.AAds;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BankPlate : MonoBehaviour
    {
        public LabelLocalization HardCurrencyLabel;
        public LabelLocalization PriceLabel;
        public LabelLocalization BonusLabel;

        public StoreItemIcon Icon;

        public GameObject MostPopular;
        public LabelLocalization MostPopularText;
        public GameObject SaleBadge;
        public LabelLocalization SaleText;
        public GameObject RewardBadge;

        private IAPRef _iapRef;
        private Action<IAPRef /*iapRef*/, string /*price*/, bool /*isMysteryPurchase*/> _onPurchasePressed;

        public void Init(IIAPProduct product, IAPRef iapRef, bool isFreeCard, Action<IAPRef, string, bool> onPurchasePressed)
        {
            // The free path stores the callback but not _iapRef, and it skips InitRewardBadge. The
            // reward badge therefore keeps whatever state it already had.
            if (isFreeCard)
            {
                HardCurrencyLabel.nonLocalizedText = Strings.GetStringFormat("LID_FREE");
                PriceLabel.nonLocalizedText = Strings.GetStringFormat("LID_FREE");
                MostPopular.SetActive(false);
                SaleBadge.SetActive(false);
                BonusLabel.gameObject.SetActive(false);

                StoreItemRef bonus = Env.play.reference.Get<StoreItemRef>((InternedString)"item_gold_pack_6");
                Icon.Init(bonus, null);
                _onPurchasePressed = onPurchasePressed;
                return;
            }

            _iapRef = iapRef;
            _onPurchasePressed = onPurchasePressed;

            StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(_iapRef.Get_store_item_id());
            HardCurrencyLabel.nonLocalizedText = UIUtil.ToShortString(storeItemRef.Get_amount());

            PriceLabel.nonLocalizedText = Env.iaps.GetPriceOfIAP(iapRef);

            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef, null);

            string mostPopularText = iapRef.Get_most_popular_text_lid();
            bool isPopular = !string.IsNullOrEmpty(mostPopularText);
            MostPopular.SetActive(isPopular);
            if (isPopular)
            {
                MostPopularText.nonLocalizedText = Strings.GetString(mostPopularText);
            }

            // A ratio above zero turns the badge on. Zero or a negative ratio hides it.
            float saleRatio = iapRef.Get_sale_ratio();
            bool isOnSale = saleRatio > 0;
            SaleBadge.SetActive(isOnSale);
            if (isOnSale)
            {
                // The cast truncates, so a ratio of 0.25 gives 25 and 0.259 gives 25.
                int percentage = (int)(saleRatio * 100f);
                SaleText.nonLocalizedText = Strings.GetStringFormat("LID_SALE_PERCENT", percentage);
            }

            float bonusPercent = iapRef.Get_bonus_percent();
            bool hasBonus = bonusPercent > 0;
            BonusLabel.gameObject.SetActive(hasBonus);
            if (hasBonus)
            {
                // Same conversion as the sale: 0.5 gives "50". Any positive bonus shows the label.
                int percentage = (int)(bonusPercent * 100f);
                BonusLabel.nonLocalizedText = Strings.GetStringFormat("LID_MORE_FREE_PERCENT", percentage);
            }

            InitRewardBadge();
        }

        public void Purchase()
        {
            // A free card is recognised by comparing the label text with the localized LID_FREE
            // string. This only works if Init wrote that exact string.
            if (HardCurrencyLabel.nonLocalizedText == Strings.GetStringFormat("LID_FREE"))
            {
                if (AJavaTools.Properties.IsBuildGoogle())
                {
                    SponsorPay.LaunchOfferWall();
                }
                else
                {
                    AAds.Tapjoy.Launch(true);
                }
                return;
            }

            // When offline, only the error dialog is shown and the callback is not invoked.
            if (AJavaTools.Internet.GetNetworkReachability() == NetworkReachability.NotReachable)
            {
                ADebug.Log("DDD: Not reachable");
                StandardDialog.CreateOK(Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"),
                                        Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"));
                return;
            }
           
            // The third argument is whether the reward badge is currently shown.
            _onPurchasePressed.Invoke(_iapRef, PriceLabel.nonLocalizedText, RewardBadge.activeSelf);
        }

        /// <summary>
        /// The badge shows only if three things hold: the rules return a reward for this IAP, its
        /// pack resolves, and the store reports the pack available. If any step fails, the badge is
        /// hidden.
        /// </summary>
        private void InitRewardBadge()
        {
            bool show = false;
            IAPRewardRef rewardRef = Env.play.rules.GetIAPRewardRef(_iapRef);
            if (rewardRef != null)
            {
                ItemPackRef pack = Env.play.reference.Get<ItemPackRef>(rewardRef.pack_id);
                if (pack != null)
                {
                    show = Env.store.IsItemAvailable(pack);
                }
            }

            RewardBadge.SetActive(show);
        }
    }
}
