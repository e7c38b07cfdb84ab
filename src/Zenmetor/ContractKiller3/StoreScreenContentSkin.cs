/*
 * Shows a store page for a player body skin and lets the player buy, craft, equip or follow a
 * redirect for it. OnActivate subscribes to leaderboard and watchdog-expiry messages, fills the
 * name, description and banner icon, then calls UpdateButtons. UpdateButtons chooses which
 * controls appear from inventory and store state. Buy, craft and equip actions go through Env.play
 * and then refresh the page, and OnDeactivate drops every subscription. Clear unloads the skin's
 * downloadable pack when the next item does not need it. UpdateButtons stores a redirect action in
 * _redirect, and OnRedirect invokes it.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    #region StoreScreenContentSkin
    public class StoreScreenContentSkin : StoreScreenContent,
        MessageLeaderboardsUpdated.ISubscriber,
        MessageLocalWatchdogItemExpired.ISubscriber
    {
        public LabelLocalization ItemName;
        public Color PowerColor;
        public Color UpgradedPowerColor;
        public GameObject ParametersBlock;
        public LabelLocalization DescriptionLabel;
        public GameObject EquipButton;
        public GameObject EquippedPlate;
        public GameObject CraftButton;
        public GameObject RedirectButton;
        public LabelLocalization RedirectButtonLabel;
        public LabelLocalization InfoLabel;
        public GameObject LockedPlate;
        public LabelLocalization LockedLabel;
        public Transform TopButtonPosition;
        public Transform BottomButtonPosition;
        public Transform CraftProgressOffset;
        public Transform IconContainer;

        /// <summary>
        /// Reset to null at the start of each UpdateButtons and set only when the redirect branch
        /// runs, so OnRedirect acts on whatever the latest refresh chose.
        /// </summary>
        private Action _redirect;

        /// <summary>
        /// Created once in Awake and re-initialised for the current item on every activation and
        /// refresh, so Awake must run before either.
        /// </summary>
        private CraftProgressPlate _craftProgressPlate;

        /// <summary>
        /// Returns false for any non-skin item and for a skin flagged coming soon.
        /// </summary>
        public override bool IsForStoreItem(Model.StoreItemRef storeItem)
        {
            Model.PlayerBodySkinRef playerBodySkin = storeItem.item as Model.PlayerBodySkinRef;
            return playerBodySkin != null && !storeItem.Get_coming_soon();
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();

            UpdateCraftParts();
            UpdateButtons();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);

            // No null check follows, so this relies on IsForStoreItem having accepted a body-skin
            // item.
            Model.PlayerBodySkinRef v = storeItem.item as Model.PlayerBodySkinRef;

            ItemName.nonLocalizedText = Env.play.GetLocalizedName(storeItem);

            // Old children are destroyed first, so banners from earlier items do not stack. When
            // bundle content is not available, the container stays empty.
            IconContainer.DestroyChildren();
            if (IsBundleContentAvailable())
            {
                GameObject skin = Utils.LoadAndInstantiate(v.storeBannerPrefab);
                Utils.PlaceUnderAndApplyLayer(skin, IconContainer);
            }

            DescriptionLabel.nonLocalizedText = Localization.Strings.GetString(v.lid_description);
            UpdateCraftParts();
            UpdateButtons();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            GameMessenger.UnsubscribeFromAll(this);
        }

        protected override void Clear(Model.StoreItemRef nextItem)
        {
            base.Clear(nextItem);

            if (storeItem == null)
            {
                return;
            }

            Model.PlayerBodySkinRef v = storeItem.item as Model.PlayerBodySkinRef;

            if (v == null)
            {
                return;
            }

            // Pack unloading is skipped when the next item is this same skin.
            if (nextItem != null && nextItem.item.id == v.id)
            {
                return;
            }

            // It is also skipped when the next item shares this skin's pack_id, so moving between
            // two skins of one pack keeps the pack loaded.
            if (nextItem != null && (nextItem.item as Model.IPackRef) != null && (nextItem.item as Model.IPackRef).pack_id == v.pack_id)
            {
                return;
            }

            Game.Server.InventoryData inv = Env.play.rules.gameState.Inventory;

            Model.PlayerBodySkinRef equippedSkin = Env.play.reference.Get<Model.PlayerBodySkinRef>(inv.GetEquippedBodySkin());

            // A skin with no pack_id, or one from the currently equipped skin's pack, never
            // triggers an unload.
            if (!string.IsNullOrEmpty(v.pack_id) && v.pack_id != equippedSkin.pack_id)
            {
                Env.dlc.dlc.TryUnloadPack(v.pack_id);
            }
        }

        protected override void OnBuy(string currency, long price)
        {
            // Buy is passed as the callback that runs the actual purchase.
            Env.play.TryToBuy(storeItem, currency, price, true, Buy);
        }

        /// <summary>
        /// The order matters: the purchase is recorded first, so equipping can find the owned skin.
        /// Refresh then shows the owned and equipped state before other listeners get
        /// MessageItemBought.
        /// </summary>
        protected void Buy(Model.StoreItemRef item, string currency, long price, bool withConversion)
        {
            Env.play.BuyBodySkin(item, currency, price, withConversion);
            EquipIfPossible();
            Refresh();
            OnRefreshInvoked();
            GameMessenger.Get<MessageItemBought>().Send(item.id, currency);
        }

        #region Events
        protected override void Awake()
        {
            base.Awake();

            _craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
        }
        #endregion

        #region Logic
        void UpdateCraftParts()
        {
            _craftProgressPlate.Init(storeItem);
        }

        /// <summary>
        /// Example: an owned skin that is not equipped hides the buy buttons and shows an enabled
        /// Equip button. Another example is a craftable, unowned skin with missing parts and no
        /// redirect. It shows the unavailable-part message and a visible but disabled Craft button.
        /// </summary>
        void UpdateButtons()
        {
            string item_id = storeItem.item.id;

            Game.Server.InventoryData inv = Env.play.rules.gameState.Inventory;

            bool isFullyPaid = inv.HasBodySkin(item_id);
            bool isEquipped = string.Equals(inv.GetEquippedBodySkin(), item_id);
            bool isCraftable = Env.store.CanBeCrafted(storeItem);
            bool isEnoughIngredients = isCraftable && Env.store.IsEnoughIngredients(storeItem.craftRecipe);

            _redirect = null;
            bool canBeRedirected = false;
            // Redirect is considered only for unowned items that cannot be crafted now, and only
            // if they are craftable or have redirect enabled. Whether the button actually shows
            // depends on GetRedirectInfo's return value.
            if (!isFullyPaid && !isEnoughIngredients && (isCraftable || storeItem.Get_redirect_enabled()))
            {
                string redirectButtonLabel;
                canBeRedirected = GetRedirectInfo(storeItem, out redirectButtonLabel, out _redirect);
                RedirectButtonLabel.nonLocalizedText = redirectButtonLabel;
            }
            RedirectButton.SetActive(canBeRedirected);

            // The info text appears only for craftable items with no redirect. It reads one of two
            // messages depending on whether the ingredients are all gathered.
            if (!canBeRedirected && isCraftable)
            {
                InfoLabel.nonLocalizedText = !isEnoughIngredients ?
                    Localization.Strings.GetString("LID_CRAFT_PART_UNAVAILABLE") :
                    Localization.Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW");
            }
            else
            {
                InfoLabel.nonLocalizedText = string.Empty;
            }

            if (isFullyPaid)
            {
                HideBuyButtons();
            }
            else if (Env.store.CanBeAdded(item_id) && !canBeRedirected && !isCraftable)
            {
                GenerateBuyButtons();
            }
            else
            {
                HideBuyButtons();
            }

            bool showEquipButton = isFullyPaid && !isEquipped;
            EquipButton.SetActive(showEquipButton);
            // Equip is always enabled here, and HideAllControls may later disable it.
            SetButtonEnabled(EquipButton, true);
            EquippedPlate.SetActive(isEquipped);

            CraftButton.SetActive(isCraftable);
            SetButtonEnabled(CraftButton, isEnoughIngredients);

            // This must stay last because it overrides the visibility and enabled choices made
            // above.
            if (!IsBundleContentAvailable())
            {
                HideAllControls();
            }
        }

        /// <summary>
        /// Disables the craft and equip buttons rather than hiding them, and leaves the redirect
        /// button and info label as they were.
        /// </summary>
        void HideAllControls() 
        {
            EquippedPlate.SetActive(false);
            LockedPlate.SetActive(false);
            SetButtonEnabled(CraftButton, false);
            SetButtonEnabled(EquipButton, false);
            HideBuyButtons();
        }

        protected override void OnEquipPressed()
        {
            EquipIfPossible();
            Refresh();
            OnRefreshInvoked();
        }

        void EquipIfPossible()
        {
            EquipIfPossible(storeItem.item.id, storeItem.inventoryIndex);
        }

        /// <summary>
        /// The local named equipped holds only the CanItemBeEquipped result. Nothing happens unless
        /// that check passes and bundle content is available, and the no-op is silent.
        /// </summary>
        void EquipIfPossible(string item_id, int inventory_index)
        {
            bool equipped = Env.store.CanItemBeEquipped(item_id, inventory_index);
            if (equipped && IsBundleContentAvailable())
            {
                Env.play.EquipItem(item_id, inventory_index);
            }
        }

        protected override void OnCraftPressed()
        {
            // Nothing happens without a recipe or with missing ingredients.
            if (storeItem.craftRecipe != null && Env.store.IsEnoughIngredients(storeItem.craftRecipe))
            {
                Model.StoreItemRef equipement = storeItem;

                // если крафтили оружие, то оставлить в той же категории
                string categoryId = equipement.Get_category_id();
                // Weapons use the store category for their weapon type, and all other items keep
                // their own category id.
                if (equipement.item as Model.PlayerWeaponRef != null)
                {
                    categoryId = Env.play.GetStoreCategoryForWeaponType((equipement.item as Model.PlayerWeaponRef).Get_type()).id;
                }

                Env.play.CraftItem(storeItem);
                // если на данный момент активен магаз то переключиться на заданную категорию и зумом на заданный item
                if (ScreensManager.Instance.GetCurrentScreen() as StoreScreen != null && StoreScreen.displaySettings.categoryId == categoryId)
                {
                    (ScreensManager.Instance.GetCurrentScreen() as StoreScreen).SelectAfterUpdate(equipement.item.id);
                }
                else
                {
                    // The store is set up on the chosen category before it opens, and the crafted
                    // item is selected after the update.
                    ScreensManager.Instance.SwitchTo<StoreScreen>(
                        s => { StoreScreen.SetupAsDefault(categoryId); },
                        s => { s.SelectAfterUpdate(equipement.item.id); });
                }
            }
        }

        public void OnRedirect()
        {
            // Invokes the action chosen by the latest UpdateButtons.
            LangUtils.InvokeEvent(_redirect);
        }
        #endregion

        #region MessageLeaderboardsUpdated.ISubscriber
        public void OnLeaderboardsUpdated()
        {
            // Every leaderboard update triggers a full refresh.
            Refresh();
        }
        #endregion //MessageLeaderboardsUpdated.ISubscriber

        #region MessageLocalWatchdogItemExpired.ISubscriber
        public void OnLocalWatchdogItemExpired(string itemId)
        {
            // Refreshes only when the expired watchdog id equals the chapter id that locks this
            // item. Expiries for other items are ignored.
            if (storeItem != null && string.Equals(storeItem.Get_locked_by_chapter(), itemId))
            {
                Refresh();
            }
        }
        #endregion //MessageLocalWatchdogItemExpired.ISubscriber
    }
    #endregion //StoreScreenContentSkin
}
