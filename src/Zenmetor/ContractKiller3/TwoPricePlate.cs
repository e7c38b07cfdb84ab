/*
 * Shows either up to two buy buttons, one per price currency, or a lock message. Init compares the
 * item's level and clan requirements with the user's levels. When locked, it hides both button
 * roots and shows the message. Otherwise it creates or reinitializes the main and secondary
 * buttons and picks a layout position by whether a secondary button exists. onBuy must be set
 * before Init, because the buttons receive its value at that point.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class TwoPricePlate : MonoBehaviour {
        private const string DEFAULT_PREFAB = "GUI/Menu/Prefabs/ReusablePlates/TwoPricePlate";

        public UIPositionsSwitcher positions;
        public Transform mainPriceButtonRoot;
        public Transform secondaryPriceButtonRoot;

        public GameObject lockGroup;
        public LabelLocalization lockLabel;

        public Action<string, long> onBuy;

        private StoreBuyButton _mainPriceButton;
        private StoreBuyButton _secondaryPriceButton;

        /// <summary>
        /// Only Lock activates lockGroup, so this is true after the last Init ended in a lock.
        /// </summary>
        public bool isLocked {
            get {
                return lockGroup.activeSelf;
            }
        }

        public static TwoPricePlate Create(Transform transform) {
            var twoPrices = Utils.LoadAndInstantiate(DEFAULT_PREFAB).GetComponent<TwoPricePlate>();
            Utils.PlaceUnderAndApplyLayer(twoPrices.gameObject, transform);
            return twoPrices;
        }

        public void Init(IStoreItemPriceInfoProvider storeItem, IUserLevelProvider userLvlProvider) {
            lockLabel.nonLocalizedText = string.Empty;
            int requiredLevel = storeItem.GetRequiredLevel();
            // With no level provider, both the user level and the clan level count as 0.
            int userLevel = userLvlProvider == null ? 0 : userLvlProvider.GetUserLevel();
            // A positive secondary-currency price lifts the level lock and the secondary-price
            // clan lock, but never the required level.
            var canBuyForPremium = Game.Server.PlayRules.GetPrice(storeItem, storeItem.GetSecondaryPriceCurrency()) > 0;
            // && binds tighter than ||, so the plate is locked when below the required level, or
            // when below the level lock with no premium price. Example: required 5, level lock 10,
            // user at 7: locked only if the secondary price is 0.
            if (userLevel < requiredLevel || userLevel < storeItem.GetLevelLock() && !canBuyForPremium) {
                Lock(Strings.GetStringFormat("LID_LOCK_LEVEL", requiredLevel));
            } else {
                int userClanLevel = userLvlProvider == null ? 0 : userLvlProvider.GetUserClanLevel();
                var clanLevel = storeItem.GetRequiredClanLevel();
                bool isClanLocked = userClanLevel < storeItem.GetSecondaryPriceClanLevelLock() && !canBuyForPremium;
                // The message shows clanLevel even when the lock comes from the secondary-price
                // clan lock.
                if (clanLevel > 0 && userClanLevel < clanLevel || isClanLocked) {
                    Lock(Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", clanLevel));
                    return;
                }

                SetShowButtons(true);

                // Buttons are created once and reinitialized on later Init calls.
                if (_mainPriceButton == null) {
                    _mainPriceButton = StoreBuyButton.CreateButton(storeItem, storeItem.GetMainPriceCurrency(), mainPriceButtonRoot, onBuy);
                } else {
                    _mainPriceButton.InitWithPrice(storeItem, storeItem.GetMainPriceCurrency(), onBuy);
                }

                bool hasSecondaryButton = false;

                if (_secondaryPriceButton == null) {
                    _secondaryPriceButton = StoreBuyButton.CreateButton(storeItem, storeItem.GetSecondaryPriceCurrency(), secondaryPriceButtonRoot, onBuy);
                    hasSecondaryButton = _secondaryPriceButton != null;
                }

                // True when a secondary button was just created or an existing one accepts the new
                // price. A null from CreateButton leaves the field null, so creation is tried
                // again on the next Init.
                hasSecondaryButton = _secondaryPriceButton != null && (hasSecondaryButton || _secondaryPriceButton.InitWithPrice(storeItem, storeItem.GetSecondaryPriceCurrency(), onBuy));

                // Position 1 is chosen when a secondary button exists, and 0 otherwise.
                positions.SetPositionNumber(hasSecondaryButton ? 1 : 0);
            }
        }

        /// <summary>
        /// Resets the layout to position 0 and shows the lock group whenever the button roots are
        /// hidden, and the other way round.
        /// </summary>
        private void SetShowButtons(bool value) {
            positions.SetPositionNumber(0);
            mainPriceButtonRoot.gameObject.SetActive(value);
            secondaryPriceButtonRoot.gameObject.SetActive(value);
            lockGroup.SetActive(!value);
        }

        private void Lock(string msg) {
            SetShowButtons(false);
            lockLabel.nonLocalizedText = msg;
        }
    }
}
