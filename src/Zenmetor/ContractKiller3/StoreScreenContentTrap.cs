/*
 * Runs the store panel for trap items. It shows a trap's level, chance and effect values, and once
 * enough copies are collected it switches to an evolve view with old and new values and buy
 * buttons priced from the current evolve reference. OnActivate subscribes to messages and loads
 * the banner icon. It and OnRefresh then update the count progress plate and the buttons, and
 * OnRefresh also recolors the icon. UpdateButtons chooses between ShowInfo and ShowEvolving from
 * the trap level and count, and ShowInfo sets the _redirect action that OnRedirect later invokes.
 * Clear unloads the trap's pack unless the next item still needs it.
 */
using System;
using System.Collections.Generic;
using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
    public class StoreScreenContentTrap : StoreScreenContent
        , ISubscriber
        , MessageLeaderboardsUpdated.ISubscriber
        , MessageLocalWatchdogItemExpired.ISubscriber
    {
        public LabelLocalization ItemName;

        public List<UnityEngine.GameObject> HasNoTrapsBlocks;
        public UnityEngine.GameObject LevelBlock;
        public LabelLocalization LevelLabel;
        public UnityEngine.GameObject NewLevelBlock;
        public LabelLocalization NewLevelLabel;
        public UnityEngine.Color NormalColor;
        public UnityEngine.Color UpgradedColor;


        public UnityEngine.GameObject NormalBlock;
        public LabelLocalization ChanceValueNormal;
        public LabelLocalization EffectValueNormal;
        public LabelLocalization EffectDescriptionNormal;

        public UnityEngine.GameObject EvolvedBlock;
        public LabelLocalization ChanceValueEvolveOld;
        public LabelLocalization ChanceValueEvolveNew;
        public LabelLocalization EffectValueEvolveOld;
        public LabelLocalization EffectValueEvolveNew;
        
        public LabelLocalization EffectDescriptionEvolve;
        public LabelLocalization DescriptionLabel;

        public LabelLocalization OrLabel;

        public UnityEngine.GameObject RedirectButton;
        public LabelLocalization RedirectButtonLabel;

        public UnityEngine.Transform TopButtonPosition;
        public UnityEngine.Transform BottomButtonPosition;

        public UnityEngine.Transform TrapsCountProgressOffset;

        public UnityEngine.GameObject MaxLevelBlock;
        public LabelLocalization MaxTrapsLabel;

        public UnityEngine.Transform IconContainer;

        public UnityEngine.GameObject cheatButtons;

        public UnityEngine.Shader normalColoredShader;
        public UnityEngine.Shader hasNoTrapsShader;

        /// <summary>
        /// Reused for every evolve view. ShowEvolving re-initializes it with the current store item
        /// and evolve reference before buy buttons are generated from it.
        /// </summary>
        private EvolveRefPriceAdapter _priceAdapter = new EvolveRefPriceAdapter();
        /// <summary>
        /// ShowInfo resets this to null and then fills it from GetRedirectInfo, so an action from
        /// an earlier item is not kept. OnRedirect invokes whatever it holds.
        /// </summary>
        private System.Action _redirect;

        /// <summary>
        /// Created in Awake, so Awake has to run before OnActivate or OnRefresh call
        /// UpdateCraftProgress.
        /// </summary>
        private CraftProgressPlate _trapsCountProgressPlate;

        /// <summary>
        /// Accepts only items whose content is a trap and that are not flagged as coming soon.
        /// </summary>
        public override bool IsForStoreItem(Model.StoreItemRef storeItem)
        {
            return storeItem.item is Model.TrapRef &&
                   !storeItem.Get_coming_soon();
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();

            UpdateCraftProgress();
            UpdateButtons();
            UpdateTrapIconColor();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Both subscriptions are dropped together by UnsubscribeFromAll in OnDeactivate.
            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);

            var trapRef = storeItem.item as Model.TrapRef;
            ItemName.nonLocalizedText = Env.play.GetLocalizedName(storeItem);

            // The previous item's icon is removed first. If the bundle content is not available,
            // the container stays empty.
            IconContainer.DestroyChildren();

            if (IsBundleContentAvailable())
            {
                UnityEngine.GameObject iconPrefab = Utils.LoadAndInstantiate(trapRef.storeBannerPrefab);
                Utils.PlaceUnderAndApplyLayer(iconPrefab, IconContainer);
                UpdateTrapIconColor();
            }

            cheatButtons.SetActive(false);

            UpdateCraftProgress();
            UpdateButtons();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Unloads the current trap's content pack when leaving it. It returns early if there is no
        /// current item, the current item is not a trap, there is no next item, or the next item is
        /// the same trap.
        /// </summary>
        protected override void Clear(Model.StoreItemRef nextItem)
        {
            base.Clear(nextItem);

            if (storeItem == null)
            {
                return;
            }

            var trapRef = storeItem.item as Model.TrapRef;
            if (trapRef == null)
            {
                return;
            }

            if (nextItem == null)
            {
                return;
            }

            if (nextItem.item.id == trapRef.id)
            {
                return;
            }

            // A next item in the same pack still needs the loaded content, so the pack is kept.
            if (nextItem.item is Model.IPackRef &&
                (nextItem.item as Model.IPackRef).pack_id == trapRef.pack_id)
            {
                return;
            }

            // Only traps with a non-empty pack id have a pack to unload.
            if (!string.IsNullOrEmpty((string) trapRef.pack_id))
            {
                Env.dlc.dlc.TryUnloadPack(trapRef.pack_id);
            }
        }

        /// <summary>
        /// Passed to TryToBuy by OnBuy as the purchase callback. It evolves the trap, redraws the
        /// panel, and only then broadcasts MessageItemBought with the item id and currency.
        /// </summary>
        protected void Buy(Model.StoreItemRef storeItem, string currency, long price, bool withConversion)
        {
            Env.play.EvolveTrap(storeItem, currency, price, withConversion);
            Refresh();
            OnRefreshInvoked();

            GameMessenger.Get<MessageItemBought>().Send((string) storeItem.id, currency);
        }

        protected override void Awake()
        {
            base.Awake();

            // The plate's cheat action is wired to AddCountableItem1.
            _trapsCountProgressPlate = CraftProgressPlate.Create(TrapsCountProgressOffset);
            _trapsCountProgressPlate.SetCheatAction(AddCountableItem1);
        }

        private void UpdateTrapIconColor()
        {
            Model.TrapRef trapRef = storeItem.item as Model.TrapRef;
            int level = Env.play.rules.GetTrapLevel(trapRef);

            var texs = IconContainer.GetComponentsInChildren<UITexture>(true);
            foreach (var tex in texs)
            {
                // A level of zero or below means the trap is not owned, so every icon texture gets
                // the no-traps shader.
                tex.shader = level <= 0 ? hasNoTrapsShader : normalColoredShader;
            }
        }

        private void UpdateCraftProgress()
        {
            Model.TrapRef trapRef = storeItem.item as Model.TrapRef;

            int level = Env.play.rules.GetTrapLevel(trapRef);
            // An unowned trap (level 0) is shown as level 1, so the plate shows progress toward
            // the first evolve.
            level = level == 0 ? 1 : level;

            // Picks the evolve for the current level and clamps past the end. With 3 evolves,
            // level 2 uses evolves[1] and level 5 uses evolves[2].
            var evolveId = level - 1 >= trapRef.evolves.Count ? trapRef.evolves[trapRef.evolves.Count - 1] : trapRef.evolves[level - 1];

            _trapsCountProgressPlate.Init(storeItem, 0);

            var evolveRef = Env.play.reference.Get<Model.EvolveRef>(evolveId);
            // The maximum is reached only when the level exceeds the evolve count, for example
            // level 4 with 3 evolves.
            var maxLevelReached = level > trapRef.evolves.Count;

            if (!maxLevelReached)
            {
                var itemsCount = evolveRef.itemsCount;
                var count = Env.play.rules.GetTrapCount(trapRef);

                _trapsCountProgressPlate.UpdateWithCount(count, itemsCount);
            }

            // The plate is hidden at max level because there is no next evolve to count toward.
            _trapsCountProgressPlate.gameObject.SetActive(!maxLevelReached);
        }

        private void UpdateButtons()
        {
            HideBuyButtons();

            Model.TrapRef trapRef = storeItem.item as Model.TrapRef;

            int level = Env.play.rules.GetTrapLevel(trapRef);

            bool exist = level > 0;
            bool evolving = false;
            bool maxLevelReached = false;

            int count = Env.play.rules.GetTrapCount(trapRef);

            if (level > 0)
            {
                var evolveRef = Env.play.rules.GetEvolveRef(trapRef);

                maxLevelReached = level > trapRef.evolves.Count;

                // Stays in the info view until the count reaches the evolve's itemsCount. For
                // example, count 4 with itemsCount 5 shows info, and count 5 switches to the
                // evolving view unless the trap is at max level.
                if (count < evolveRef.itemsCount || maxLevelReached)
                {
                    ShowInfo(true, level, trapRef);
                }
                else
                {
                    evolving = true;
                    ShowEvolving(level, trapRef, evolveRef);
                }
            }
            else
            {
                // An unowned trap shows level-1 stats. LevelLabel text is not updated here because
                // LevelBlock is hidden below.
                ShowInfo(false, 1, trapRef);
            }

            NormalBlock.SetActive(!evolving);
            EvolvedBlock.SetActive(evolving);

            LevelBlock.SetActive(exist);
            NewLevelBlock.SetActive(evolving);

            // These blocks appear only when the trap is not owned at all.
            HasNoTrapsBlocks.ForEach(go => go.SetActive(!exist));
            TrapsCountProgressOffset.gameObject.SetActive(exist && !maxLevelReached);

            MaxLevelBlock.SetActive(maxLevelReached);

            if (maxLevelReached)
            {
                MaxTrapsLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_YOU_HAVE_X_TRAPS", count);
            }

            // Runs after all the toggles above so that missing bundle content overrides them.
            if (!IsBundleContentAvailable())
            {
                HideAllControls();
            }

            // The "or" separator makes sense only when both the redirect button and the base
            // class's buy buttons are visible.
            OrLabel.gameObject.SetActive(RedirectButton.activeSelf && _buyButtons.gameObject.activeSelf);
        }

        private string GetEffectValueByString(Model.GameplayEffectRef gameplayRef, int level)
        {
            string effectValue;
            if (!gameplayRef.relative)
            {
                // Absolute effects show the raw value for the level plus the localized parameter
                // name. The level is 1-based, so index level-1 is used.
                effectValue = gameplayRef.valuesByLevel[level - 1] + " " +
                              Zenmetor.Localization.Strings.GetString(gameplayRef.lid_parameter);
            }
            else
            {
                // Relative effects are fractions scaled to percent with at least two digits. 0.05
                // gives "05%", 0.25 gives "25%" and 1.5 gives "150%".
                effectValue =
                    string.Format("{0:00}%", gameplayRef.valuesByLevel[level - 1] * 100);
            }
            return effectValue;
        }

        private void ShowInfo(bool exist, int level, Model.TrapRef trapRef)
        {
            if (exist)
            {
                LevelLabel.nonLocalizedText = level.ToString();
            }
            LevelLabel.GetComponent<UILabel>().color = NormalColor;

            // The cast truncates. A chance of 0.257 gives 25%.
            int chanceByLevel = (int) (trapRef.chanceByLevel[level - 1] * 100);

            ChanceValueNormal.nonLocalizedText = chanceByLevel + "%";

            var gameplayRef = Env.play.reference.Get<Model.GameplayEffectRef>(trapRef.gameplayEffects[0]);

            EffectValueNormal.nonLocalizedText = GetEffectValueByString(gameplayRef, level);

            EffectDescriptionNormal.nonLocalizedText = Zenmetor.Localization.Strings.GetString(gameplayRef.lid);

            DescriptionLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(trapRef.lid_description);

            _redirect = null;

            var redirect = false;
            var isMaxLevelReached = level > trapRef.evolves.Count;
            // A redirect is offered only below max level and only when the store item enables it.
            if (!isMaxLevelReached && storeItem.Get_redirect_enabled())
            {
                string redirectLabel;
                redirect = GetRedirectInfo(storeItem, out redirectLabel, out _redirect);
                RedirectButtonLabel.nonLocalizedText = redirectLabel;
            }

            RedirectButton.SetActive(redirect);
        }

        private void ShowEvolving(int level, Model.TrapRef trapRef, Model.EvolveRef evolveRef)
        {
            // The evolving view never shows the redirect button, and _redirect is not touched
            // here.
            RedirectButton.SetActive(false);

            LevelLabel.nonLocalizedText = level.ToString();
            NewLevelLabel.nonLocalizedText = (level + 1).ToString();

            int chancesCount = trapRef.chanceByLevel.Count;
            // Clamps to the last chance entry. With 3 chances, level 3 gives index 2 and level 5
            // also gives index 2.
            int oldLevel = level - 1 >= chancesCount ? chancesCount - 1 : level - 1;
            int chanceOldByLevel = (int) (trapRef.chanceByLevel[oldLevel] * 100);
            ChanceValueEvolveOld.nonLocalizedText = chanceOldByLevel + "%";

            // The next level's chance is at index level (0-based). It is clamped the same way, so
            // with 3 chances at level 3 both the old and new values use index 2.
            int newLevel = level >= chancesCount ? chancesCount - 1 : level;
            int chanceNewByLevel = (int)(trapRef.chanceByLevel[newLevel] * 100);
            ChanceValueEvolveNew.nonLocalizedText = chanceNewByLevel + "%";

            var gameplayRef = Env.play.reference.Get<Model.GameplayEffectRef>(trapRef.gameplayEffects[0]);

            EffectValueEvolveOld.nonLocalizedText = GetEffectValueByString(gameplayRef, level);
            EffectValueEvolveNew.nonLocalizedText = GetEffectValueByString(gameplayRef, level + 1);

            EffectDescriptionEvolve.nonLocalizedText = Zenmetor.Localization.Strings.GetString(gameplayRef.lid);

            // Must come before GenerateBuyButtons so the buttons read this evolve's prices and
            // locks.
            _priceAdapter.Init(storeItem, evolveRef);
            GenerateBuyButtons(_priceAdapter);
        }

        private void HideAllControls()
        {
            LevelBlock.SetActive(false);
            NewLevelBlock.SetActive(false);
            HasNoTrapsBlocks.ForEach(go => go.SetActive(false));
            TrapsCountProgressOffset.gameObject.SetActive(false);
            MaxLevelBlock.SetActive(false);
            RedirectButton.SetActive(false);
            HideBuyButtons();
        }

        protected override void OnBuy(string currency, long price)
        {
            // Buy runs as the callback and receives the store item, currency and price.
            Env.play.TryToBuy(storeItem, currency, price, true, Buy);
        }

        public void ResetTraps()
        {
        }

        private void AddCountableItem(int count)
        {
        }

        /// <summary>
        /// Entry point for the progress plate's cheat action, set in Awake.
        /// </summary>
        public void AddCountableItem1()
        {
            AddCountableItem(1);
        }

        public void AddCountableItem10()
        {
            AddCountableItem(10);
        }

        public void AddCountableItem100()
        {
            AddCountableItem(100);
        }

        public void OnRedirect()
        {
            // Runs the action chosen by the last ShowInfo call for this item.
            LangUtils.InvokeEvent(_redirect);
        }
        
        public void OnLeaderboardsUpdated()
        {
            Refresh();
        }
        
        public void OnLocalWatchdogItemExpired(string itemId)
        {
            // Refreshes only when the expired id matches the chapter lock of the item being shown.
            if (storeItem != null && string.Equals(storeItem.Get_locked_by_chapter(), itemId))
            {
                Refresh();
            }
        }
        
        /// <summary>
        /// Lets the base buy-button code price an evolve. Prices and currencies come from the
        /// evolve reference, while level locks, required levels and the IAP id come from the store
        /// item.
        /// </summary>
        private class EvolveRefPriceAdapter : Model.IStoreItemPriceInfoProvider
        {
            private Model.StoreItemRef _storeItem;
            private Model.EvolveRef _evolve;

            public void Init(Model.StoreItemRef storeItem, Model.EvolveRef evolve)
            {
                _storeItem = storeItem;
                _evolve = evolve;
            }

            public string GetMainPriceCurrency()
            {
                return _evolve.GetMainPriceCurrency();
            }

            public string GetSecondaryPriceCurrency()
            {
                return _evolve.GetSecondaryPriceCurrency();
            }

            public long GetMainPrice()
            {
                return _evolve.GetMainPrice();
            }

            public long GetSecondaryPrice()
            {
                return _evolve.GetSecondaryPrice();
            }

            /// <summary>
            /// Always 0 for both new-price getters, whatever the evolve is.
            /// </summary>
            public long GetNewMainPrice()
            {
                return 0;
            }

            public long GetNewSecondaryPrice()
            {
                return 0;
            }

            public int GetLevelLock()
            {
                // The unlock level is looked up through Services.Play for the store item, not for
                // the evolve.
                return Services.Play.GetUnlockLevel(_storeItem);
            }

            public int GetSecondaryPriceClanLevelLock()
            {
                return Services.Play.GetUnlockClanLevel(_storeItem);
            }

            public int GetRequiredLevel()
            {
                return _storeItem.GetRequiredLevel();
            }

            public int GetRequiredClanLevel()
            {
                return _storeItem.GetRequiredClanLevel();
            }

            public string GetIAPId()
            {
                return _storeItem.GetIAPId();
            }
        };
    }
}
