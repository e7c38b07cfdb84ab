/*
 * Adds buying to a store item plate. RefreshSale recomputes the shown price and rebuilds the buy
 * button. A press goes through Env.play.TryToBuy with Buy as the callback. Buy refreshes the
 * plate, plays the buy sound, sends MessageItemBought and invokes the onBuy action passed to Init,
 * with whether conversion was used. Subclasses can change CanBePurchased and Buy.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3 {
    public class PurchasableItemPlate : BaseItemPlate {
        public GameObject buyButtonRoot;

        public long Price {
            get;
            protected set;
        }

        public string Currency {
            get;
            protected set;
        }

        private Action<bool> _onBuy;

        private StoreBuyButton _buyButton;

        public void Init(StoreItemRef itemRef, int level, Action<bool> onBuy) {
            Init(itemRef, level);
            _onBuy = onBuy;
        }

        public void OnBuyButtonPressed(string currency, long price) {
            Env.play.TryToBuy(Item, currency, price, true, Buy);
        }

        public override void RefreshSale() {
            base.RefreshSale();

            UpdatePrice();

            InitBuyButton();
        }

        /// <summary>
        /// The main currency is used unless its price is 0 and a secondary currency is set.
        /// Example: main price 0 with a secondary price of 50 sets Currency to the secondary one
        /// and Price to 50.
        /// </summary>
        protected void UpdatePrice() {
            string mainCurrency = Item.GetMainPriceCurrency();
            string currency = mainCurrency;
            long price = Game.Server.PlayRules.GetPrice(Item, mainCurrency);
            string secondaryCurrency = Item.GetSecondaryPriceCurrency();
            if (price == 0 && !string.IsNullOrEmpty(secondaryCurrency)) {
                currency = secondaryCurrency;
                price = Game.Server.PlayRules.GetPrice(Item, currency);
            }
            Price = price;
            Currency = currency;
        }

        /// <summary>
        /// The old button is destroyed first, so repeated RefreshSale calls do not stack buttons.
        /// When the item can't be bought, no button remains.
        /// </summary>
        protected void InitBuyButton() {
            if (_buyButton != null) {
                Destroy(_buyButton.gameObject);
            }
            if (!CanBePurchased) {
                return;
            }
            // On sale, the button shows the regular price next to Price. Its lambda reads Currency
            // and Price when pressed.
            if (_isOnSale) {
                long regularPrice = Game.Server.PlayRules.GetRegularPrice(Item, Currency);
                _buyButton = StoreBuyButton.CreateSaleButton(buyButtonRoot.transform, Currency, regularPrice, Price, 0, 0, () => OnBuyButtonPressed(Currency, Price));
            } else {
                _buyButton = StoreBuyButton.CreateButton(buyButtonRoot.transform, Currency, Price, 0, 0, OnBuyButtonPressed);
            }
        }

        protected virtual bool CanBePurchased {
            get {
                return Env.store.CanBeBought(Item, false);
            }
        }

        protected virtual void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion) {
            Refresh();
            UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
            GameMessenger.Get<MessageItemBought>().Send(storeItem.id, currency);
            LangUtils.InvokeEvent(_onBuy, withConversion);
        }
    }
}
