/*
 * Builds and drives a store price button. Static factories load a prefab under a parent transform,
 * resize it to the parent's widget, and call one of the Init variants. Those variants fill the
 * price labels (regular, sale, IAP or free), choose the background color from the currency and the
 * enabled state, and turn player and clan level locks into a locked look. A tap runs the stored
 * callback only when the button is enabled, its frame countdown has run out and it is armed. Each
 * accepted tap disarms the button. A buy-failure message, a non-successful IAP result for the same
 * product id, or SetEnabledForBuying arms it again. Awake subscribes to both messages and
 * OnDestroy drops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Unity adds a CurrencyIcon when the object lacks one, but the icon field itself must still be
	/// assigned, because Init and SetSale use it without a null check.
	/// </summary>
	[RequireComponent(typeof(CurrencyIcon))]
	public class StoreBuyButton : MonoBehaviour
		, MessageIAPOperationFinished.ISubscriber
		#region Message subscriptions
		, Message.ISubscriber
		, MessageBuyOperationFailed.ISubscriber
		#endregion
	{
        /// <summary>
        /// Number of Update calls to wait before taps are accepted while a tutorial is in progress.
        /// Outside a tutorial Init sets the countdown to 0, so the first Update after Init enables
        /// taps.
        /// </summary>
        const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;
		private const string BUY_BUTTON_PREFAB_PATH = "GUI/Menu/Prefabs/StoreBuyButton";
		private const string BUY_BUTTON_WITH_CAPTION_PREFAB_PATH = "GUI/Menu/Prefabs/StoreBuyButtonWithCaption";
		/// <summary>
		/// Inspector entry that pairs a currency id with a background color. InitColors copies the
		/// entries into _currencyToColor, so a later entry with the same id overwrites an earlier
		/// one.
		/// </summary>
		[Serializable]
		public struct CurrencyBackground
		{
			public string currencyId;
			public Color color;
		}

		public LabelLocalization CurrencyAmountLabel;
		public LabelLocalization OldCurrencyAmountLabel;
		public LabelLocalization LockedLabel;
		public LabelLocalization InfoLabel; // for customizable text (for example "only x left" or "free")
		public Transform PriceBlock;
		public GameObject Locked;
		public GameObject Unlocked;
		public GameObject Sale;
		public UISprite Background;
		public List<CurrencyBackground> specialBGColors; // could be nulled
		public Color defaultBGColor;
		public Color disabledBGColor;
		public string Currency { get; private set;}
		public CurrencyIcon icon;
		public UIWidget Widget;

        public HintMessage hint; // Set from inspector

        public GameObject SaleBadge;
        public LabelLocalization SaleBadgeLabel;

		/// <summary>
		/// Built lazily from specialBGColors on the first ChooseBGColor call and never rebuilt
		/// afterwards. It stays null when the list is null or empty, and then every enabled button
		/// uses defaultBGColor.
		/// </summary>
		private Dictionary<string, Color> _currencyToColor;

        /// <summary>
        /// Counted down by Update. When it reaches zero or below, _initialized becomes true.
        /// </summary>
        int _framesBeforeInit;
		/// <summary>
		/// False from each Init until the frame countdown has run out. OnButtonClicked ignores taps
		/// while it is false.
		/// </summary>
		bool _initialized;
        /// <summary>
        /// Arming flag. Init sets it, each accepted tap clears it, and buy failure, a failed IAP or
        /// SetEnabledForBuying set it again, so a second tap during a purchase does nothing.
        /// </summary>
        bool _enabledForBuy;
        /// <summary>
        /// The prefab x position of PriceBlock. SetLocked always offsets from this base, so
        /// repeated lock and unlock calls never accumulate shifts.
        /// </summary>
        float _priceBlockX;
        string _hintMsg;
        /// <summary>
        /// Parameterless click action stored by Init. The regular-price paths wrap the caller's
        /// (currency, price) callback into this form.
        /// </summary>
        Action _onClick;
        /// <summary>
        /// False while the button is locked. A tap then shows the lock hint instead of buying.
        /// </summary>
        bool _enabled = true;
        /// <summary>
        /// Only InitIAP sets this. Buttons that are not IAP keep the empty string, and
        /// OnIAPOperationFinished compares incoming product ids against it.
        /// </summary>
        string _productId = String.Empty;

		/// <summary>
		/// Awake is called when the script instance is being loaded.
		/// </summary>
		void Awake()
		{
            _initialized = false;
		    _enabledForBuy = false;
		    // Runs before any Init, so PriceBlock must already be assigned in the prefab.
		    _priceBlockX = PriceBlock.localPosition.x;

			#region Message subscriptions
			GameMessenger.Get<MessageBuyOperationFailed>().Subscribe(this);
			GameMessenger.Get<MessageIAPOperationFinished>().Subscribe(this);
			#endregion
		}

        /// <summary>
        /// Update is called every frame, if the MonoBehaviour is enabled.
        /// </summary>
        void Update()
        {
            // Counts down only until the button is initialized. Example: with a tutorial running,
            // Init sets the countdown to 5, so the fifth Update brings it to 0 and taps work from
            // then on.
            if (!_initialized)
            {
                _framesBeforeInit--;
                if (_framesBeforeInit <= 0)
                {
                    _initialized = true;
                }
            }
        }

        /// <summary>
        /// OnDestroy is called when the MonoBehaviour will be destroyed.
        /// </summary>
        void OnDestroy()
		{
            #region Message subscriptions
			// Drops both message subscriptions so the messenger stops calling a destroyed object.
			GameMessenger.UnsubscribeFromAll(this);
            #endregion
		}

        /// <summary>
        /// A disabled button only shows the hint, and only when one was set. An enabled button runs
        /// the action when it is initialized and armed. The arming flag is cleared before the
        /// action runs, so a callback that calls SetEnabledForBuying leaves the button armed again.
        /// </summary>
        public void OnButtonClicked()
		{
            if (!_enabled)
            {
                if (!String.IsNullOrEmpty(_hintMsg))
                {
                    hint.Show(_hintMsg);
                }

                return;
            }

            if (_initialized && _enabledForBuy)
            {
                _enabledForBuy = false;
                _onClick.InvokeEvent();
            }
		}

		#region Message callbacks
		/// <summary>
		/// Re-arms on any buy-failure message; the handler does not check which button started the
		/// purchase.
		/// </summary>
		public void OnBuyOperationFailed()
		{
            _enabledForBuy = true;
        }
		
		/// <summary>
		/// Handles only results for this button's product id. Success leaves the button disarmed,
		/// and every other state re-arms it.
		/// </summary>
		public void OnIAPOperationFinished(String productId, MessageIAPOperationFinished.State state)
		{
            if (productId != _productId)
            {
                return;
            }

			if (state != MessageIAPOperationFinished.State.Succeeded)
			{
                _enabledForBuy = true;
            }
		}
        #endregion

        /// <summary>
        /// Text that OnButtonClicked shows when the button is disabled. Null or empty means taps on
        /// a disabled button do nothing.
        /// </summary>
        public void SetLockHint(string hint)
        {
            _hintMsg = hint;
        }

        /// <summary>
        /// The enabled state always follows !locked, even when there is no Locked object. If Locked
        /// is null the method returns before the price shift and the lock label. Locking moves
        /// PriceBlock 15 units left of its Awake x, unlocking restores that x, and the label is
        /// emptied on unlock.
        /// </summary>
        public void SetLocked(bool locked, string lockText)
		{
            SetEnabled(!locked);
            if (Locked != null)
            {
                Locked.SetActive(locked);
            }
            if (Unlocked != null)
            {
                Unlocked.SetActive(!locked);
            }

            if (Locked == null)
            {
                return;
            }

		    if (PriceBlock != null)
		    {
                PriceBlock.SetLocalX(!locked ? _priceBlockX : _priceBlockX - 15);
		    }
            
			if (LockedLabel != null)
			{
                LockedLabel.nonLocalizedText = !locked ? String.Empty : lockText;

			}
		}

	    public void SetEnabledForBuying()
	    {
            _enabledForBuy = true;
	    }

        /// <summary>
        /// Init hides InfoLabel again, so a caption set before Init disappears. The caption
        /// factories therefore call this after creating the button.
        /// </summary>
        public void SetCaption(string caption)
        {
            if (InfoLabel != null)
            {
                InfoLabel.gameObject.SetActive(true);
                InfoLabel.nonLocalizedText = caption;
            }
        }

		/// <summary>
		/// Reads the price in the item's main currency from PlayRules. The clan lock is the larger
		/// of the required clan level and the secondary-price clan lock; for example, 3 and 5 give
		/// 5.
		/// </summary>
		public void InitRegular(Model.IStoreItemPriceInfoProvider storeItem, Action<string, long> onClick )
		{
            string currency = storeItem.GetMainPriceCurrency();
			long price = Game.Server.PlayRules.GetPrice(storeItem, currency );

            InitRegular(currency, price, storeItem.GetLevelLock(), Math.Max(storeItem.GetRequiredClanLevel(), storeItem.GetSecondaryPriceClanLevelLock()), onClick );
		}

        public void InitRegular(string currency, long price, Action<string, long> onClick )
        {
            InitRegular(currency, price, 0, 0, onClick);
        }

        /// <summary>
        /// Shows a plain price with old price 0 and no sale. The callback is wrapped so that a tap
        /// hands back this call's currency and price.
        /// </summary>
        public void InitRegular(string currency, long price, int lockedLevel, int clanLockedLevel, Action<string, long> onClick )
        {
            SetSale(0, price, false );
            
            Init(currency, lockedLevel, clanLockedLevel, 
                () => onClick.InvokeEvent(currency, price) );
        }

		/// <summary>
		/// The sale display appears only when oldPrice differs from newPrice; equal prices look
		/// like a regular button.
		/// </summary>
		public void InitSale(string currency, long oldPrice, long newPrice, int lockedLevel, int clanLockedLevel, Action onClick )
		{
            SetSale(oldPrice, newPrice, true);
            Init(currency, lockedLevel, clanLockedLevel, onClick);
		}

        /// <summary>
        /// The price string from the platform store is shown unchanged. The product id is stored
        /// after Init so that IAP results can be matched to this button.
        /// </summary>
        public void InitIAP(string productId, string currency, string price, int lockedLevel, int clanLockedLevel, Action onClick )
        {
            SetIAPSale(0, price, false);
            Init(currency, lockedLevel, clanLockedLevel, onClick, true);
            _productId = productId;
        }

        /// <summary>
        /// Init hides the badge and InfoLabel, so both are shown again here afterwards. The badge
        /// is visible only for percent 1 to 99, but its label text is set in every case, so
        /// SaleBadgeLabel must exist whenever SaleBadge does.
        /// </summary>
        public void InitWithSaleBadge(string currency, long price, int percent, string formatLid, Action onClick)
        {
            SetSale(0, price, false);
            Init(currency, 0, 0, onClick);

            if (SaleBadge != null)
            {
                SaleBadge.SetActive(percent > 0 && percent < 100);
                SaleBadgeLabel.nonLocalizedText = Strings.GetStringFormat(formatLid, percent);
            }

            if (InfoLabel != null)
            {
                InfoLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Changing the enabled state recolors the background right away.
        /// </summary>
        public void SetEnabled(bool enabled)
	    {
            _enabled = enabled;
            ChooseBGColor();
	    }
        
        bool IsEnabled()
        {
            return _enabled;
        }

		void InitColors()
		{
			if(specialBGColors != null && specialBGColors.Count > 0 && _currencyToColor == null)
			{
				_currencyToColor = new Dictionary<string, Color>();
				
				for(int i = 0; i < specialBGColors.Count; i++)
				{
					CurrencyBackground cb = specialBGColors[i];
					_currencyToColor[cb.currencyId] = cb.color;
				}
			}
		}
		
		/// <summary>
		/// The disabled color takes precedence over everything else. An enabled button uses its
		/// currency's special color, or defaultBGColor when the currency is empty, no map exists,
		/// or the currency is not listed. Example: with only "hc" listed, an "hc" button gets that
		/// color and an "sc" button gets the default.
		/// </summary>
		void ChooseBGColor()
        {
            InitColors();
            
			Color bgColor;
			
            if (!IsEnabled())
            {
                bgColor = disabledBGColor;
            }
			else if(string.IsNullOrEmpty(Currency) || _currencyToColor == null || !_currencyToColor.TryGetValue(Currency, out bgColor)) 
			{
				bgColor = defaultBGColor;
			}

			Background.color = bgColor;
		}

        /// <summary>
        /// Common setup for every Init variant. It stores the action, works out the effective
        /// locks, sets the currency, color and icon, hides the caption, applies the lock, tags the
        /// tutorial element and restarts the tap countdown.
        /// </summary>
        void Init(string currency, int lockedLevel, int clanLockedLevel, Action onClick, bool iap=false)
        {
            if (SaleBadge != null)
            {
                SaleBadge.SetActive(false);
            }

            _onClick = onClick;

            // Without play rules the player level counts as 0, so any positive level lock stays in
            // place.
            var rules = Env.play != null ? Env.play.rules : null;
            int playerLevel = rules != null ? rules.GetPlayerLevel() : 0;
            int levelLock = lockedLevel;
            // A lock at or below the player's level is dropped. Example: lock 10 with player level
            // 12 gives 0; with player level 8 the lock stays 10 and the button is locked.
            if (levelLock <= playerLevel)
            {
                levelLock = 0;
            }

            var clanRules = Env.clan != null ? Env.clan.rules : null;
            // Clan level counts only while the player is in a clan; otherwise it is 0.
            int clanLevel = clanRules != null && clanRules.IsInClan() ? Env.clan.rules.GetClanLevel() : 0;
            int clanLock = clanLockedLevel;
            if (clanLock <= clanLevel)
            {
                clanLock = 0;
            }

            // Currency is assigned before ChooseBGColor so that the color lookup uses the new
            // currency.
            Currency = currency;
            ChooseBGColor();
            
            if(!string.IsNullOrEmpty(currency))
            {
                icon.Init(currency);
            }

			if (InfoLabel != null)
				InfoLabel.gameObject.SetActive(false);

			// The level-lock text wins over the clan-lock text when both apply. When neither lock
			// applies, SetLocked(false) empties the label anyway.
			var bIsLocked = levelLock > 0 || clanLock > 0;
            var lockTxt = levelLock > 0 ? Strings.GetStringFormat("LID_LOCK_LEVEL", levelLock) : Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", clanLock);
            SetLocked(bIsLocked, lockTxt);

			// needed by Tutorial system
			var te = GetComponent<TutorialElement>();
			// Sets the tutorial element's item type from whichever configured currency matches
			// this button. If no currency matches, the item type stays as it was.
			if (te != null)
            {
				if (rules != null)
				{
					Game.Server.CurrencyRules currencyRules = Env.play.rules.GetCurrencyRules();
					if (Currency == currencyRules.GetSCCurrency().id)
						te.ItemType = TutorialElements.ItemType.SCBuy;
					else if (Currency == currencyRules.GetHCCurrency().id)
						te.ItemType = TutorialElements.ItemType.HCBuy;
					else if (Currency == currencyRules.GetTCCurrency().id)
						te.ItemType = TutorialElements.ItemType.TCBuy;
					else if (Currency == currencyRules.GetFCCurrency().id)
						te.ItemType = TutorialElements.ItemType.FCBuy;
				}
			}

            // The button is armed immediately, but taps still wait until Update has finished the
            // countdown.
            _initialized = false;
		    _enabledForBuy = true;
		    _framesBeforeInit = 0;
            if (TutorialProps.InProgress)
		    {
		        _framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
		    }
        }

        /// <summary>
        /// A sale shows only when it is flagged and the prices differ. Prices of zero or less show
        /// the localized free text. If either price is positive, or there is a sale, the amount is
        /// right-pivoted at x 200 with the icon visible; otherwise it is centered at x 0 without
        /// the icon. Example: price 0 gives a centered free label and no icon. During a sale the
        /// amount moves down by half its label height.
        /// </summary>
        void SetSale(long oldPrice, long newPrice, bool isOnSale)
        {
            bool isSale = isOnSale && oldPrice != newPrice;
            CurrencyAmountLabel.nonLocalizedText = newPrice <= 0 ? Strings.GetString("LID_FREE") : UIUtil.ToShortString(newPrice);
            OldCurrencyAmountLabel.nonLocalizedText = oldPrice <= 0 ? Strings.GetString("LID_FREE") : UIUtil.ToShortString(oldPrice);
            Sale.SetActive(isSale);

            bool isFreePriceRequred = (newPrice > 0 || oldPrice > 0) || isSale;

            CurrencyAmountLabel.transform.SetLocalY(!isSale ? 0 : (CurrencyAmountLabel.label.height * -0.5f));
            icon.gameObject.SetActive(isFreePriceRequred);

            UIWidget widget = CurrencyAmountLabel.GetComponent<UIWidget>();
            widget.pivot = !isFreePriceRequred ? UIWidget.Pivot.Center : UIWidget.Pivot.Right;
            widget.cachedTransform.SetLocalX(!isFreePriceRequred ? 0 : 200);

            icon.gameObject.SetActive(newPrice > 0 || oldPrice > 0);
        }

        /// <summary>
        /// Passes 0 as the new price so the layout depends only on oldPrice; with oldPrice 0 and no
        /// sale the label is centered and the icon hidden. The label text is then replaced by the
        /// store price string.
        /// </summary>
        void SetIAPSale(long oldPrice, string newPrice, bool isOnSale)
        {
            SetSale(oldPrice, 0, isOnSale);
            CurrencyAmountLabel.nonLocalizedText = newPrice;
        }

		/// <summary>
		/// Editor context-menu entries that fill the button with fixed sample values for previewing
		/// its looks.
		/// </summary>
		[UnityEngine.ContextMenu("Test Caption")]
		void TestCaption()
		{
			CreateButtonWithCaption("Test caption bla", transform, "hc", 100, 0, 0, null);
		}
		[UnityEngine.ContextMenu("Test HC")]
		void TestHC()
		{
			const string currencyId = "hc";
			InitRegular(currencyId, 999999, 0, 0, null);
		}
		[UnityEngine.ContextMenu("Test SC")]
		void TestSC()
		{
			const string currencyId = "sc";
			InitRegular(currencyId, 999999, 0, 0, null);
		}
		[UnityEngine.ContextMenu("Test Sale")]
		void TestSale()
		{
			const string currencyId = "hc";
			InitSale(currencyId, 9999, 7000, 0, 0, null);
		}
		[UnityEngine.ContextMenu("Test FC")]
		void TestFC()
		{
			const string currencyId = "fc";
			InitRegular(currencyId, 999999, 0, 0, null);
		}
		[UnityEngine.ContextMenu("Test Lock")]
		void TestLock()
		{
			const string currencyId = "hc";
			InitRegular(currencyId, 999999, 0, 0, null);
			SetLocked(true, "LEVEL 19");

            SetLockHint("Test hint message");
		}
		[UnityEngine.ContextMenu("Test TC")]
		void TestTC()
		{
			const string currencyId = "tc";
			InitRegular(currencyId, 999999, 0, 0, null);
		}
        
		public static StoreBuyButton CreateButtonWithCaption(string caption, Model.IStoreItemPriceInfoProvider storeItem, Transform position, Action<string, long> onClick  )
		{
		    return CreateButtonWithCaption(caption, storeItem, storeItem.GetMainPriceCurrency(), position, onClick);
		}
        
        public static StoreBuyButton CreateButtonWithCaption(string caption, Model.IStoreItemPriceInfoProvider storeItem, string currency, Transform position, Action<string, long> onClick  )
        {
			// Returns null when the price is not positive or InitWithPrice fails, and the caption
			// is applied only to a button that was actually created.
			StoreBuyButton button = CreateButton(storeItem, currency, position, onClick, BUY_BUTTON_WITH_CAPTION_PREFAB_PATH );
            if (button != null)
		    {
                button.SetCaption(caption);
		    }
            return button;
		}

		/// <summary>
		/// This overload never checks the price, so it always instantiates the prefab and sets the
		/// caption.
		/// </summary>
		public static StoreBuyButton CreateButtonWithCaption(string caption, Transform position, string currency, long price, int lockedLevel = 0, int clanLockedLevel = 0, Action<string, long> onBuyWithCurrency = null )
		{
			var button = CreateButton(position, currency, price, lockedLevel, clanLockedLevel, onBuyWithCurrency, BUY_BUTTON_WITH_CAPTION_PREFAB_PATH);
			button.SetCaption(caption);
			return button;
		}
        
		public static StoreBuyButton CreateButton(Model.IStoreItemPriceInfoProvider storeItem, Transform position, Action<string, long> onClick  )
		{
		    return CreateButton(storeItem, storeItem.GetMainPriceCurrency(), position, onClick);
		}
        
        public static StoreBuyButton CreateButton(Model.IStoreItemPriceInfoProvider storeItem, string currency, Transform position, Action<string, long> onClick  )
        {
            return CreateButton(storeItem, currency, position, onClick, BUY_BUTTON_PREFAB_PATH );
		}

        public static StoreBuyButton CreateButton(Model.IStoreItemPriceInfoProvider storeItem, string currency, Transform position, Action<string, long> onClick, string prefab)
        {
            return TryCreateButton(storeItem, currency, position, onClick, prefab);
        }
        
        /// <summary>
        /// Checks the price before instantiating, so no object is created for items without a
        /// positive price. If InitWithPrice still fails, the new object is destroyed and the method
        /// returns null.
        /// </summary>
        private static StoreBuyButton TryCreateButton(Model.IStoreItemPriceInfoProvider storeItem, string currency, Transform position, Action<string, long> onClick, string prefab)
        {
            var price = Game.Server.PlayRules.GetPrice(storeItem, currency);

            if (price <= 0)
            {
                return null;
            }

            StoreBuyButton button = CreateObject(position, prefab);
            if (!button.InitWithPrice(storeItem, currency, onClick))
            {
                Destroy(button.gameObject);
                return null;
            }

            return button;
        }

        /// <summary>
        /// A secondary-currency price carries no level or clan lock. When a new price exists, the
        /// regular price is shown as the old price and the callback receives the discounted price.
        /// Returns false for a price that is not positive, and then nothing is initialized.
        /// </summary>
        public bool InitWithPrice(Model.IStoreItemPriceInfoProvider storeItem, string currency, Action<string, long> onClick)
        {
            var price = Game.Server.PlayRules.GetPrice(storeItem, currency);

            if (price <= 0)
            {
                return false;
            }
            
            var isSecondaryPrice = storeItem.GetSecondaryPriceCurrency() == currency;
            var lockedLevel = isSecondaryPrice ? 0 : Services.Play.GetUnlockLevel(storeItem);
            var clanLockLevel = isSecondaryPrice ? 0 : Services.Play.GetUnlockClanLevel(storeItem);
            var isSale = Services.Play.HasNewPrice(storeItem, currency);

            if (isSale)
            {
                long oldPrice = Game.Server.PlayRules.GetRegularPrice(storeItem, currency);
                InitSale(currency, oldPrice, price, lockedLevel, clanLockLevel, () => onClick.InvokeEvent(currency, price));
            }
            else
            {
                InitRegular(currency, price, lockedLevel, clanLockLevel, onClick);
            }

            return true;
        }

        /// <summary>
        /// The price is not checked here; a price of 0 gives a free-looking button.
        /// </summary>
        public static StoreBuyButton CreateButton(Transform position, string currency, long price, int lockedLevel, int clanLockedLevel, Action<string, long> onClick, string prefab)
        {
            StoreBuyButton button = CreateObject(position, prefab);
            button.InitRegular(currency, price, lockedLevel, clanLockedLevel, onClick);

			return button;
		}
        
        public static StoreBuyButton CreateButton(Transform position, string currency, long price, int lockedLevel, int clanLockedLevel, Action<string, long> onClick)
        {
            return CreateButton(position, currency, price, lockedLevel, clanLockedLevel, onClick, BUY_BUTTON_PREFAB_PATH);
		}

		public static StoreBuyButton CreateSaleButton(Transform position, string currency, long oldPrice, long newPrice, int lockedLevel, int clanLockedLevel, Action onClick)
		{
            StoreBuyButton button = CreateObject(position, BUY_BUTTON_PREFAB_PATH);
            button.InitSale(currency, oldPrice, newPrice, lockedLevel, clanLockedLevel, onClick);
            return button;
		}

		public static StoreBuyButton CreateIAPButton( Transform position, string currency, string price, string productId, int lockedLevel, int clanLockedLevel, Action onClick)
		{
            StoreBuyButton button = CreateObject(position, BUY_BUTTON_PREFAB_PATH);
            button.InitIAP(productId, currency, price, lockedLevel, clanLockedLevel, onClick);
            return button;
		}
        
		/// <summary>
		/// Expects the prefab to carry StoreBuyButton and UIWidget. The button is placed at the
		/// parent's origin and, when the parent has a widget, sized to that widget.
		/// </summary>
		private static StoreBuyButton CreateObject(Transform position, string prefab)
		{
			GameObject obj = Utils.LoadAndInstantiate(prefab);
            Utils.PlaceUnder(obj, position);
			obj.transform.localPosition = Vector3.zero;
            StoreBuyButton button = obj.GetComponent<StoreBuyButton>();
		    UIWidget widget = position.GetComponent<UIWidget>();
            if (widget != null)
            {
                UIWidget buttonWidget = button.GetComponent<UIWidget>();
                buttonWidget.width = widget.width;
                buttonWidget.height = widget.height;
            }
            return button;
		}
	}
}
