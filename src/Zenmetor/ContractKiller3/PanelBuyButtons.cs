/*
 * This component builds and animates the buy-button strip for one store item. UpdateItem destroys
 * the previous buttons and rebuilds up to two. The main-currency button is created only when that
 * currency isn't HC and no watchdog timer is running. The HC button's price is the item's own
 * price or, while a watchdog timer runs, the converted cost of the remaining seconds. Update
 * counts that timer down, rebuilds when the converted price changes, and hides the strip at zero.
 * Pressing a button forwards currency and price to the receiver passed to Init. Show and Hide
 * slide and fade between the layout position and an off-screen position.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    using UIAnimationMoveAbsolute = Zenmetor.UIAnimation.UIAnimationMoveAbsolute;
    using UIAnimationAlphaPanel = Zenmetor.UIAnimation.UIAnimationAlphaPanel;

    public class PanelBuyButtons : MonoBehaviour
    {
        public UnityEngine.Transform ButtonOffsetTop;
        public UnityEngine.Transform ButtonOffsetBot;
        public UITimerLabel TimerLabel;

        /// <summary>
        /// Added to OriginalPosition and ShiftPos to get the hidden position; by default the strip
        /// sits 300 units lower.
        /// </summary>
        public Vector3 OffscreenOffset = new Vector3( 0, -300, 0);

        /// <summary>
        /// Moves both the shown and the hidden position; Show and Hide read it each time they run.
        /// </summary>
        [HideInInspector]
        public Vector3 ShiftPos = Vector3.zero;

        /// <summary>
        /// Captured in Awake before HideInstant moves the panel, so it keeps the layout position.
        /// </summary>
        public Vector3 OriginalPosition
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Prices of the current buttons; Update compares _secondaryPrice every frame to detect
        /// that the time-skip cost has changed.
        /// </summary>
        private long _mainPrice;
        private long _secondaryPrice;
        private Action<string, long> _receiver;
        private UIAnimationAlphaPanel _animationAlpha;
        private UIAnimationMoveAbsolute _animationMove;

        private List<StoreBuyButton> _buttons = new List<StoreBuyButton>();

        StoreItemRef _itemRef;
        string _wdItemId;

        /// <summary>
        /// _timerToEnd holds the remaining watchdog seconds as a fraction. _lastCheck is the whole
        /// second at which the price was last checked.
        /// </summary>
        float _timerToEnd = 0;
        int _lastCheck = 0;

        public void Init(System.Action<string, long> receiver)
        {            
            _receiver = receiver;
            CustomAndroidUtils.Instance.PanelBuyButtonFix();
        }

        /// <summary>
        /// _mainPrice is stored even when the early return skips the button. The button always goes
        /// to the top slot, and its info label shows only when instant upgrades are on.
        /// </summary>
        void CreateMainCurrencyButton(WatchdogItem wdItem)
        {
            string mainPriceCurrency = _itemRef.GetMainPriceCurrency();
            _mainPrice = PlayRules.GetPrice(_itemRef, mainPriceCurrency);

            // Если нужно, добавляем кнопку покупки за игровую валюту               
            if (wdItem != null) return;

            StoreBuyButton button = StoreBuyButton.CreateButton(ButtonOffsetTop, mainPriceCurrency,
                _mainPrice, 0, 0, OnBuyButtonPressed);

            bool isInstantUpgrades = Env.play.rules.IsInstantUpgrades();
            button.InfoLabel.gameObject.SetActive(isInstantUpgrades);
            if (isInstantUpgrades)
            {
                button.InfoLabel.nonLocalizedText = Strings.GetString("LID_INSTANT_UPGRADE_1");
            }

            _buttons.Add(button);
        }

        void CreateHCButton(WatchdogItem wdItem)
        {
            CurrencyRef hcCurrency = Env.play.rules.GetCurrencyRules().GetHCCurrency();

            string mainPriceCurrency = _itemRef.GetMainPriceCurrency();
            string secondaryPriceCurrency = _itemRef.GetSecondaryPriceCurrency();
            // When the main currency is HC, UpdateItem skipped the main button, and this button
            // uses the main price instead of the secondary one.
            bool isMainPriceIsHC = mainPriceCurrency == hcCurrency.id;
            _secondaryPrice = !isMainPriceIsHC ? PlayRules.GetPrice(_itemRef, secondaryPriceCurrency) : PlayRules.GetPrice(_itemRef, mainPriceCurrency);

            // Если скипать за HC нечего, то выходим
            if (_secondaryPrice == 0 && wdItem == null) return;

            // The top slot is used only when no main button exists and no timer runs; otherwise
            // the HC button goes to the bottom slot.
            UnityEngine.Transform parent = _buttons.Count == 0 && wdItem == null ? ButtonOffsetTop : ButtonOffsetBot;

            if (wdItem != null)
            {
                TimerLabel.gameObject.SetActive(true);
                // A running watchdog replaces the item price with the cost of the remaining
                // seconds. Hours format is used above 3600 s, so 4000 s shows hours and 3600 s
                // does not.
                _timerToEnd = Env.watchdog.GetSecondsToEndWatchdog(wdItem.Id);
                _lastCheck = (int)_timerToEnd;
                TimerLabel.Hours = _timerToEnd > 3600;
                _secondaryPrice = Env.play.rules.GetConvertedTimePrice((int)_timerToEnd);
                TimerLabel.UpdateTimer((int)_timerToEnd);
            }

            // A zero price, for example a converted time price of 0, creates no button.
            if (_secondaryPrice > 0)
            {
                StoreBuyButton button = StoreBuyButton.CreateButton(parent, 
                    isMainPriceIsHC ? (string)hcCurrency.id : secondaryPriceCurrency,
                    _secondaryPrice, 0, 0, OnBuyButtonPressed);

                // The label text depends on whether this is the only button (…_2) or the second
                // one (…_1).
                bool instantUpgr = _itemRef.Get_timer() > 0 || Env.play.rules.IsInstantUpgrades();
                button.InfoLabel.gameObject.SetActive(instantUpgr);
                button.InfoLabel.nonLocalizedText = Strings.GetString(_buttons.Count == 0 ? "LID_INSTANT_UPGRADE_2" : "LID_INSTANT_UPGRADE_1");
                _buttons.Add(button);
            }
        }

        /// <summary>
        /// Timer state and old buttons are cleared first, so a null or hidden item leaves an empty
        /// strip. Update calls this again to rebuild.
        /// </summary>
        public void UpdateItem(StoreItemRef itemRef, string wdItemId)
        {
            _timerToEnd = 0;
            _lastCheck = 0;
            _itemRef = itemRef;
            _wdItemId = wdItemId;

            TimerLabel.gameObject.SetActive(false);

            foreach (StoreBuyButton button in _buttons)
            {
                Destroy(button.gameObject);
            }
            _buttons.Clear();

            if (itemRef == null)
                return;

            if (Env.play.IsHiddenInStore(itemRef))
            {
                return;
            }

            WatchdogItem wdItem = Env.watchdog.GetItem(wdItemId);
            CurrencyRef hcCurrency = Env.play.rules.GetCurrencyRules().GetHCCurrency();
            if (itemRef.GetMainPriceCurrency() != hcCurrency.id)
            {
                CreateMainCurrencyButton(wdItem);
            }

            CreateHCButton(wdItem);

            // Gives the upgrade click sound to every created button that carries a UIButtonSound.
            foreach (StoreBuyButton button in _buttons)
            {
                UIButtonSound sound = button.GetComponent<UIButtonSound>();
                if (sound != null)
                {
                    sound.type = UIButtonSound.ButtonSound.Upgrade;
                }
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            if (_animationMove != null)
            {
                // The slide starts from the current position, so calling Show during a Hide
                // reverses smoothly. _animationAlpha comes from Awake, so Awake must have run.
                _animationMove.Setup(transform.localPosition,
                    OriginalPosition + ShiftPos, 0.0f, 0.33f,
                    Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut ).ForcePlay();
            }

            _animationAlpha.Setup(_animationAlpha.panel.alpha, 1, 0, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).ForcePlay();
        }

        public void Hide( )
        {
            if (_animationMove != null)
            {
                // The object is deactivated only after the slide finishes. Without a move
                // component, only the alpha fades and the object stays active.
                _animationMove.Setup(transform.localPosition,
                    _offScreenPos, 0.0f, 0.5f,
                    Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut ).ForcePlay(() => { gameObject.SetActive(false); });
            }

            _animationAlpha.Setup(_animationAlpha.panel.alpha, 0, 0, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).ForcePlay();
        }

        public void HideInstant()
        {
            transform.localPosition = _offScreenPos;
            gameObject.SetActive(false);
        }

        void OnBuyButtonPressed(string currency, long price)
        {
            _receiver.InvokeEvent(currency, price);
        }

        /// <summary>
        /// When a move animation exists, the strip starts hidden off-screen; otherwise it stays
        /// where the layout put it.
        /// </summary>
        void Awake()
        {
            OriginalPosition = transform.localPosition;
            _animationAlpha = gameObject.AddComponent<UIAnimationAlphaPanel>();
            _animationMove = gameObject.GetComponent<UIAnimationMoveAbsolute>();
            if (_animationMove != null)
            {
                HideInstant();
            }
        }

        void Update()
        {
            if (_timerToEnd > 0 && _itemRef != null)
            {
                _timerToEnd -= Env.realTime.Delta;
                TimerLabel.UpdateTimer((int)_timerToEnd);
                // Checks at most once per whole second. Example: from 125.4 to 124.9 s the int
                // goes 125→124, and the strip rebuilds only if the price for 124 differs.
                // UpdateItem then reloads _timerToEnd from the watchdog.
                if (_lastCheck != (int)_timerToEnd && _secondaryPrice != Env.play.rules.GetConvertedTimePrice((int)_timerToEnd))
                {
                    _lastCheck = (int)_timerToEnd;
                    UpdateItem(_itemRef, _wdItemId);
                }
                // At zero the strip hides, and Update stops because _timerToEnd is no longer
                // positive.
                if (_timerToEnd <= 0)
                {
                    Hide();
                }
            }
        }

        Vector3 _offScreenPos
        {
            get 
            {
                return OriginalPosition + OffscreenOffset + ShiftPos;
            }
        }
    }
}
