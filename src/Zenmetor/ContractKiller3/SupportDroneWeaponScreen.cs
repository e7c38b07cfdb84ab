/*
 * Shows one support drone weapon with its stats, lets the player pick items to fuse into it, and
 * pays for the fuse either in the drone-fuse currency or in the default conversion currency. Init
 * stores the weapon, its inventory index and the chosen fuse items. It then draws the name and
 * model, previews the XP, damage and cooldown bars as if the fuse XP were already added, and
 * builds the slot buttons and prices. A successful purchase path ends in FuseAnimationCoroutine.
 * That coroutine plays the item, bar and level animations first, then asks FuseItemsManager to
 * perform the fuse and waits for it before Refresh redraws the slots. Currency, IAP and override
 * messages, subscribed while the screen is active, also call Refresh, which rebuilds only the fuse
 * slots and buy buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.AOps;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

    public class SupportDroneWeaponScreen : BaseScreen
        , IPurchaisingScreen

        , Message.ISubscriber
        , MessageCountableAmountChanged.ISubscriber
        , MessageIAPPurchaised.ISubscriber
        , MessageOverrideChanged.ISubscriber
    {
        public LabelLocalization ItemName;
        public LabelLocalization PowerLabel;
        public LabelLocalization MaxPowerLabel;
        public Transform PowerArrow;
        public UIWidget FuseButton;
        public UIGrid FuseItemsContainer;

        public GameObject BuyBlock;
        public UIWidget BuyButtonTC;
        public LabelLocalization BuyButtonTCLabel;
        public UIWidget BuyButtonHC;
        public LabelLocalization BuyButtonHCLabel;

        public UITwoValuesSlider CooldownProgressBar;
        public LabelLocalization CooldownLabel;
        public Transform CooldownArrow;

        public UITwoValuesSlider DamageProgressBar;
        public LabelLocalization DamageProgressBarLabel;
        public LabelLocalization DamageLabel;
        public Transform DamageArrow;

        public UITwoValuesSlider XpProgressBar;
        public LabelLocalization XpLevelLabel;
        public LabelLocalization XpProgressBarLabel;
        public LabelLocalization XpLevelMaxLabel;
        public Transform XpArrow;

        public Transform IconContainer;

        public StoreScreenModelRotator ModelRotator;
        public Color DefaultWhiteColor = Color.white;
        public Color ParamYellowColor;
        public Color ParamOrangeColor;
        public Color DefaultPowerColor;
        public Color UpgradedPowerColor;

        /// <summary>
        /// Snapped to the local origin and tweened back to its place once per slot button during
        /// the fuse animation.
        /// </summary>
        public GameObject Blocker;

        public ItemStarsPlate Stars;


        /// <summary>
        /// One button per fuse slot, rebuilt by InitFuseStats; FuseAnimationCoroutine destroys each
        /// button's object while animating, then clears the list.
        /// </summary>
        private List<AddFuseItemButton> _fuseButtons = new List<AddFuseItemButton>();

        /// <summary>
        /// True from the start of FuseAnimationCoroutine until after its final Refresh; read
        /// through IsAnimating.
        /// </summary>
        private bool _isAnimating = false;

        /// <summary>
        /// Identifies which owned copy of the weapon this is; every rules query about level, XP and
        /// price takes it together with _weapon.
        /// </summary>
        private int _weaponInventoryIndex;

        private SupportDroneWeaponRef _weapon;
        /// <summary>
        /// Items chosen for fusing; the two-argument Init passes an empty list, so the screen then
        /// shows empty slots and the Fuse button instead of prices.
        /// </summary>
        private List<FuseItemData> _fuseItems;

        /// <summary>
        /// Set by SetupForTutorial; makes OnBuyForTC start the fuse without honouring its
        /// affordability check.
        /// </summary>
        private bool _inSupportDroneTutorial;
        /// <summary>
        /// Runs once on the next OnBuyForTC in the tutorial, before the purchase path is chosen,
        /// then is cleared.
        /// </summary>
        private Action _beforeTCBuyButtonOneTimeHandler;
        /// <summary>
        /// Runs once at the end of the next OnBuyForTC, whichever branch it took, then is cleared.
        /// </summary>
        private Action _afterTCBuyButtonOneTimeHandler;


        public override string TopPanelTitle
        {
            get { return "LID_SUPPORT_DRONE_WEAPON_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        protected override void OnActivate()
        {
            // Each subscription here is undone by UnsubscribeFromAll in OnDeactivate, so the
            // message handlers stop receiving while the screen is inactive.
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
        }

        protected override void OnDeactivate()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Opens the screen with no fuse items selected.
        /// </summary>
        public void Init(SupportDroneWeaponRef weapon, int weaponInventoryIndex)
        {
            Init(weapon, weaponInventoryIndex, new List<FuseItemData>());
        }

        public void Init(SupportDroneWeaponRef weapon, int weaponInventoryIndex, List<FuseItemData> fuseItems)
        {
            _weapon = weapon;
            _weaponInventoryIndex = weaponInventoryIndex;
            _fuseItems = fuseItems;

            // XP the selected items would add; passing it to InitProgressBars draws the bars as
            // they would look after the fuse, with the current values kept as each slider's second
            // value.
            long xpBeforeFuse = Env.play.rules.GetItemsFuseXp(_weapon, _fuseItems);

            InitStats();

            InitProgressBars(xpBeforeFuse);

            InitFuseStats();


            // Specific HACK for Amazon. SupportDroneWeaponScreen backdrop is being hidden behind
            // a UIShadow. We need to move the backdrop to a z that sits on top of UIShadow objects since
            // UIShadows don't have a depth. The reason why we target one very specific backdrop is because
            // the HQ screen is where the depth problems occur and that's where this screen is mainly used.
            if (SystemInfo.deviceModel.Equals("Amazon KFTT") && GameObject.Find("StoreBackground2"))
            {
                // Only the background under this screen's own instance is moved; its x and y stay
                // and z becomes 1.
                GameObject storeBackground2 = GameObject.Find("SupportDroneWeaponScreen(Clone)/Background/StoreBackground2");
                if (null != storeBackground2)
                {
                    Debug.Log("KLP: SupportDroneWeaponScreen StoreBackground2 found, changing z-position");
                    storeBackground2.transform.localPosition = new Vector3(storeBackground2.transform.localPosition.x,
                                                                            storeBackground2.transform.localPosition.y,
                                                                            1.0f);
                }
            }
            // END HACK
        }

        public bool IsAnimating { get { return _isAnimating; } }

        public void OnFuse()
        {
            // Hands the current weapon, index and selection to FuseItemsScreen; the Fuse button
            // and every slot button call this.
            ScreensManager.Instance.SwitchTo<FuseItemsScreen>((s) => s.Init(_weapon, _weaponInventoryIndex, _fuseItems));
        }

        public void OnBuyForHC()
        {
            // HC purchases use the default conversion currency; a confirmation dialog comes first
            // when Env.play says one is needed, and cancelling does nothing since its handler is
            // null.
            string hcCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();

            if (Env.play.NeedHcConfirmDialog(hcCurrency))
            {
                StandardDialog.CreateOKCancel(
                    Strings.GetString("LID_HC_CONFIRM_TITLE"),
                    Strings.GetString("LID_HC_CONFIRM_TEXT"),
                    BuyHc,
                    null);
            }

            else
            {
                BuyHc();
            }
        }

        public void OnBuyForTC()
        {
            string tcCurrency = Env.play.rules.GetCurrencyRules().GetDroneFuseCurrency();

            // When CanFuseItems refuses, the branches below sort out why: too little currency
            // leads to a conversion offer or an insufficiency message, while enough currency leads
            // to TryShowRestrictionPopup, which shows only if the restriction check also refuses.
            bool canBuy = Env.play.rules.CanFuseItems(_weapon, _weaponInventoryIndex, _fuseItems, tcCurrency);
            // In the tutorial the fuse always starts, whatever the player holds, and the one-time
            // before-handler runs first.
            if (_inSupportDroneTutorial)
            {
                canBuy = true;
                if (_beforeTCBuyButtonOneTimeHandler != null)
                {
                    _beforeTCBuyButtonOneTimeHandler();
                    _beforeTCBuyButtonOneTimeHandler = null;
                }
            }
            if (canBuy)
            {
                StartCoroutine(FuseAnimationCoroutine(tcCurrency, false));
            }
            else
            {
                string hcCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();

                long itemPrice = Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, tcCurrency);
                bool playerHasEnough = Env.play.rules.HasEnoughCurrency(tcCurrency, itemPrice);

                if (!playerHasEnough)
                {
                    string currencyNeeded = tcCurrency;
                    // lack is the shortfall in the drone-fuse currency; it is converted to an HC
                    // amount with the weapon's tier coefficients so the dialog can show both
                    // numbers.
                    long lack = Env.play.rules.GetLackOfCurrency(currencyNeeded, itemPrice);

                    if (Env.play.rules.IsConvertionAvailable(currencyNeeded, hcCurrency, lack))
                    {
                        TierCoefficientsRef tier = Env.play.GetTierCoeffForItemFuse(_weapon);
                        long ckcValue = Env.play.rules.GetConvertedValue(currencyNeeded, tier, hcCurrency, lack);

                        Env.play.ShowCurrencyConvertDialog(currencyNeeded, lack, ckcValue, true
                            , (ok) =>
                            {
                                // Accepting restarts the purchase through BuyTcWithConversion,
                                // which runs the fuse with the conversion flag set; declining
                                // reports a failed buy.
                                if (ok)
                                    LangUtils.InvokeEvent(BuyTcWithConversion);

                                else
                                    GameMessenger.Get<MessageBuyOperationFailed>().Send();
                            });

                    }
                    else
                    {
                        GameMessenger.Get<MessageBuyOperationFailed>().Send();
                        Env.play.ShowInsufficiencyOf(currencyNeeded, true);
                    }
                }
                else
                {
                    TryShowRestrictionPopup();
                }
            }

            // Runs after every branch, including failures and a fuse coroutine that has only just
            // started.
            if (_afterTCBuyButtonOneTimeHandler != null)
            {
                _afterTCBuyButtonOneTimeHandler();
                _afterTCBuyButtonOneTimeHandler = null;
            }
        }

        /// <summary>
        /// Must follow Init, since the price uses _weapon, the index and _fuseItems. Shows the TC
        /// button as active with a free label and returns what the fuse would cost in the
        /// drone-fuse currency.
        /// </summary>
        public long SetupForTutorial(Action beforeTCBuyButtonOneTimeHandler, Action afterTCBuyButtonOneTimeHandler)
        {
            SetupButton(BuyButtonTC, true, true);
            BuyButtonTCLabel.nonLocalizedText = Strings.GetString("LID_FREE");
            _beforeTCBuyButtonOneTimeHandler = beforeTCBuyButtonOneTimeHandler;
            _afterTCBuyButtonOneTimeHandler = afterTCBuyButtonOneTimeHandler;
            _inSupportDroneTutorial = true;

            string tcCurrency = Env.play.rules.GetCurrencyRules().GetDroneFuseCurrency();
            long tutorialPrice = Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, tcCurrency);

            return tutorialPrice;
        }

        /// <summary>
        /// All three message handlers redraw only the fuse slots and buy block through Refresh; the
        /// amount-changed arguments are ignored.
        /// </summary>
        public void OnOverrideChanged()
        {
            Refresh();
        }

        public void OnIAPPurchaised()
        {
            Refresh();
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
            Refresh();
        }

        /// <summary>
        /// Plays the fuse, fuses the items through FuseItemsManager and waits for it to finish
        /// before it refreshes.
        /// </summary>
        private IEnumerator FuseAnimationCoroutine(string currency, bool conversion)
        {
            // Buttons stay hidden for the whole animation so no second purchase can start; the
            // final Refresh brings them back through InitFuseStats.
            _isAnimating = true;

            SetupButton(FuseButton, visible: false);
            SetupButton(BuyButtonHC, visible: false);
            SetupButton(BuyButtonTC, visible: false);

            // Every level below is derived before the fuse is committed, from the item's current
            // XP plus the XP the fuse items give.
            long xpInitial = Env.play.rules.GetItemsFuseXp(_weapon, _fuseItems);

            SupportDroneWeaponLevelRef startUpgradableLevel = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(
                                                                _weapon
                                                                , _weaponInventoryIndex
                                                                );

            long startXP = Env.play.rules.GetUpgradableLevelItemXP(_weapon, _weaponInventoryIndex);

            // endUpgradableLevel is the level reached after the fuse, nextUpgradableLevel the one
            // after it (or end itself at the top), and minLevel the level just below end, found by
            // asking for one XP short of end's requirement.
            SupportDroneWeaponLevelRef endUpgradableLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(_weapon, startXP + xpInitial);

            SupportDroneWeaponLevelRef nextUpgradableLevel = Env.play.rules.GetUpgradableLevelNext<SupportDroneWeaponLevelRef>(endUpgradableLevel) ?? endUpgradableLevel;

            SupportDroneWeaponLevelRef minLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(_weapon, endUpgradableLevel.xp_req - 1);

            SupportDroneWeaponLevelRef maxLevel = Env.play.GetDroneWeaponLevelMax(_weapon);

            // XP span from the end level to the top level; it scales the XP slider when no level
            // is gained.
            long extraXpMax = maxLevel.xp_req - endUpgradableLevel.xp_req;

            bool upgrade = endUpgradableLevel.level > startUpgradableLevel.level;

            // Clamping at the max level's requirement keeps XP beyond the top out of the bar.
            long finalXp = Utils.LongClamp(startXP + xpInitial, 0, maxLevel.xp_req);

            // Worked example: end.xp_req 100, startXP 120 and xpInitial 50 give startExtraXp 20
            // and finalExtraXp 70. When the fuse crosses a level, startXP is below end.xp_req and
            // startExtraXp becomes 0.
            long startExtraXp = Utils.LongMax(startXP - endUpgradableLevel.xp_req, 0);

            long finalExtraXp = finalXp - endUpgradableLevel.xp_req;



            // anim fuse

            foreach (AddFuseItemButton fuseBtn in _fuseButtons)
            {
                // For every slot button in turn, filled or empty, a fly effect is spawned in the
                // overlay at the button and destroyed after its clip length, and the button itself
                // is removed.
                GameObject anim = GameObject.Instantiate(Prefabs.FuseItemFlyAnimationPrefab) as GameObject;
                anim.transform.SetParentEx(ScreensManager.Instance.OverlayParent, Vector3.zero, Vector3.one, Quaternion.identity);
                anim.transform.position = fuseBtn.transform.position;
                Utils.StartCoroutine(
                    Utils.DelayCoroutine((anim.animation["fuse_item_fly_animation"].length).Seconds(), () => GameObject.Destroy(anim))
                    );

                GameObject.Destroy(fuseBtn.gameObject);
                // Blocker is snapped to the local origin and tweened back over one second; the
                // loop waits for that tween before the next button, so the buttons animate one
                // after another.
                Vector3 endPosition = Blocker.transform.localPosition;
                Blocker.transform.localPosition = Vector3.zero;
                // The sound chosen depends on whether the currency id equals "fuse".
                AudioSystem.PostEvent((currency == "fuse" ? AudioEvents.DoFuseAudio : AudioEvents.DrFuseAudio), this.gameObject);
                UITweener xTween = TweenPosition.Begin(Blocker, 1.0f, endPosition).GetComponent<UITweener>();
                while (xTween.enabled) // a tween that has played is disabled, not destroyed
                    yield return null;
            }

            // Workaround for the reposition error
            _fuseButtons.Clear();


            // anim bars

            GameObject fuseAnim = GameObject.Instantiate(Prefabs.FuseDroneWeaponLevelUpAnimationPrefab) as GameObject;
            // The level-up effect is parented to the overlay and placed at its origin; its three
            // sliders are driven below.
            fuseAnim.transform.SetParentEx(ScreensManager.Instance.OverlayParent, Vector3.zero, Vector3.one, Quaternion.identity);
            fuseAnim.transform.position = Vector3.zero;
            fuseAnim.transform.localPosition = Vector3.zero;

            // Animated redraw of the screen's own bars with the fuse XP, then one frame so the
            // effect's sliders exist before they are looked up.
            InitProgressBars(xpInitial, 1f);
            yield return null;

            if (upgrade)
            {
                // Damage
                float frac;
                UITwoValuesSlider damageAnimSlider = fuseAnim.transform.Find("Slider_Damage").GetComponent<UITwoValuesSlider>();
                // Damage and cooldown are shown as fractions of the step from minLevel to end.
                // Example: damages of 10 for min, 12 for start, 20 for end and 25 for next give a
                // start of 0.2 and a target of 1.5.
                frac = (float)(startUpgradableLevel.damage - minLevel.damage) / (endUpgradableLevel.damage - minLevel.damage);
                damageAnimSlider.value1 = frac;
                damageAnimSlider.value2 = 0f;
                frac = (float)(nextUpgradableLevel.damage - minLevel.damage) / (endUpgradableLevel.damage - minLevel.damage);
                UIAnimationPresets.SetValue2AndAnimate(damageAnimSlider, frac, 0, 1f);

                // Cooldown
                UITwoValuesSlider cooldownAnimSlider = fuseAnim.transform.Find("Slider_Cooldown").GetComponent<UITwoValuesSlider>();
                frac = (float)(startUpgradableLevel.cooldown - minLevel.cooldown) / (endUpgradableLevel.cooldown - minLevel.cooldown);
                cooldownAnimSlider.value1 = frac;
                cooldownAnimSlider.value2 = 0f;
                frac = (float)(nextUpgradableLevel.cooldown - minLevel.cooldown) / (endUpgradableLevel.cooldown - minLevel.cooldown);
                UIAnimationPresets.SetValue2AndAnimate(cooldownAnimSlider, frac, 0, 1f);

                // XP
                UITwoValuesSlider xpAnimSlider = fuseAnim.transform.Find("Slider_Xp").GetComponent<UITwoValuesSlider>();

                // On an upgrade the XP bar is scaled to the next level's full requirement.
                // At max level, which has no next level, the end level stands for it.
                frac = (float)startExtraXp / (float)nextUpgradableLevel.xp_req;
                xpAnimSlider.value1 = frac;
                xpAnimSlider.value2 = 0f;

                frac = (float)finalExtraXp / (float)nextUpgradableLevel.xp_req;
                Zenmetor.UIAnimation.UIAnimation xpAnim = UIAnimationPresets.SetValue2AndAnimate(xpAnimSlider, frac, 0, 1f);

                // Only the XP animation is awaited; damage and cooldown run alongside it for the
                // same one second.
                while (!xpAnim.IsFinished())
                    yield return null;
            }
            else
            {
                // Damage
                UITwoValuesSlider damageAnimSlider = fuseAnim.transform.Find("Slider_Damage").GetComponent<UITwoValuesSlider>();
                // Without a level gain each slider starts full and animates to the start level's
                // place between minLevel and end.
                damageAnimSlider.value1 = 1f;
                damageAnimSlider.value2 = 0f;
                float frac = (float)(startUpgradableLevel.damage - minLevel.damage) / (endUpgradableLevel.damage - minLevel.damage);
                UIAnimationPresets.SetValue2AndAnimate(damageAnimSlider, frac, 0, 1f);

                // Cooldown
                UITwoValuesSlider cooldownAnimSlider = fuseAnim.transform.Find("Slider_Cooldown").GetComponent<UITwoValuesSlider>();
                cooldownAnimSlider.value1 = 1f;
                cooldownAnimSlider.value2 = 0f;
                frac = (float)(startUpgradableLevel.cooldown - minLevel.cooldown) / (endUpgradableLevel.cooldown - minLevel.cooldown);
                UIAnimationPresets.SetValue2AndAnimate(cooldownAnimSlider, frac, 0, 1f);

                // XP
                UITwoValuesSlider xpAnimSlider = fuseAnim.transform.Find("Slider_Xp").GetComponent<UITwoValuesSlider>();
                // Example: end.xp_req 100 and a max of 1000 give extraXpMax 900, so startExtraXp
                // 20 and finalExtraXp 70 move the bar from about 0.022 to 0.078.
                frac = (float)startExtraXp / (float)extraXpMax;
                xpAnimSlider.value1 = frac;
                xpAnimSlider.value2 = 0f;
                frac = (float)finalExtraXp / (float)extraXpMax;
                Zenmetor.UIAnimation.UIAnimation xpAnim = UIAnimationPresets.SetValue2AndAnimate(xpAnimSlider, frac, 0, 1f);

                while (!xpAnim.IsFinished()) // wait until level up
                {
                    yield return null;
                }
            }

            //anim level

            if (upgrade)
            {
                // The new level number shows at once, but the power label is reset to the old
                // power until the last highlight swaps in the new one.
                XpLevelLabel.nonLocalizedText = endUpgradableLevel.level.ToString();
                PowerLabel.nonLocalizedText = startUpgradableLevel.power.ToString();
                yield return new WaitForSeconds(0.5f);

                // Highlights are staggered: XP first, damage 1.2 s later, cooldown 0.5 s after
                // that, and power 1.5 s after cooldown.
                AnimateHighlightTransition(XpArrow, XpLevelLabel, UpgradableArrowTransitionOptions.From90, 0, null);
                yield return new WaitForSeconds(1.2f);

                AnimateHighlightTransition(DamageArrow, DamageLabel, UpgradableArrowTransitionOptions.From90, 0, null);
                yield return new WaitForSeconds(0.5f);
                AnimateHighlightTransition(CooldownArrow, CooldownLabel, UpgradableArrowTransitionOptions.From90, 0, null);
                yield return new WaitForSeconds(1.5f);

                AnimateHighlightTransition(PowerArrow, PowerLabel, UpgradableArrowTransitionOptions.From90, 0,
                        delegate ()
                        {
                            PowerLabel.nonLocalizedText = endUpgradableLevel.power.ToString();
                        });
                yield return null;
            }
            else
            {
                // Without a level gain only the damage and cooldown labels turn to the highlight
                // colour after a one second delay, with no arrows, and this coroutine does not
                // wait for them.
                AnimateHighlightTransition(DamageArrow, DamageLabel, UpgradableArrowTransitionOptions.NoArrow, 1, null);
                AnimateHighlightTransition(CooldownArrow, CooldownLabel, UpgradableArrowTransitionOptions.NoArrow, 1, null);
                yield return null;
            }

            // The fuse is committed only after all animations. The conversion flag is true only
            // when the call comes from BuyTcWithConversion.
            FuseItemsManager.FuseToItem(_weapon, _weaponInventoryIndex, _fuseItems, currency, conversion);
            GameMessenger.Get<MessageItemUpgraded>().Send((string)_weapon.id);

            // Refresh waits for the operation so that InitFuseStats reads the state after the
            // fuse.
            while (FuseItemsManager.ItemFuseOperationInProgress)
            {
                yield return null;
            }

            Refresh();
            _isAnimating = false;
        }

        /// <summary>
        /// Draws the name, max power and stars, and shows either a 3D model through ModelRotator or
        /// a 2D icon prefab. IconContainer is emptied first so a previous icon never stays beside
        /// the new one.
        /// </summary>
        private void InitStats()
        {
            StoreItemRef si = Env.play.GetStoreItemFor(_weapon);
            ItemName.nonLocalizedText = Strings.GetString(si.Get_lid());

            long powerMax = Env.play.GetMaxPower(_weapon);
            MaxPowerLabel.nonLocalizedText = UIUtil.ToShortString(powerMax);

            Stars.SetCount(_weapon);

            // A non-empty prefab_store_model selects the 3D model; otherwise store_icon, if set,
            // is loaded and placed under IconContainer.
            bool has3D = !string.IsNullOrEmpty(_weapon.prefab_store_model);
            IconContainer.DestroyChildren();
            if (!has3D)
            {
                // 2D icon
                ModelRotator.Clear();
                if (!string.IsNullOrEmpty(_weapon.store_icon))
                {
                    GameObject icon = Utils.LoadAndInstantiate(_weapon.store_icon);
                    Utils.PlaceUnder(icon, IconContainer);
                }
            }
            else
            {
                // 3D Model
                ModelRotator.Init(_weapon.prefab_store_model);
            }

            ModelRotator.gameObject.SetActive(has3D);
        }

        /// <summary>
        /// Draws XP, damage, cooldown and power as they would be after gaining xpGain. Without
        /// animDuration each slider keeps the after value in value1 and the current value in
        /// value2. With animDuration, the two-value display is switched off and the slider is
        /// animated instead.
        /// </summary>
        private void InitProgressBars(long xpGain, float animDuration = 0)
        {
            SupportDroneWeaponLevelRef cl = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(_weapon, _weaponInventoryIndex);
            long itemXP = Env.play.rules.GetUpgradableLevelItemXP(_weapon, _weaponInventoryIndex);
            SupportDroneWeaponLevelRef nl = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(_weapon, itemXP + xpGain);
            SupportDroneWeaponLevelRef onl = Env.play.rules.GetUpgradableLevelNext<SupportDroneWeaponLevelRef>(nl);
            // nll is the level just below nl, found by asking for one XP less than nl's
            // requirement.
            SupportDroneWeaponLevelRef nll = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(_weapon, nl.xp_req - 1);
            SupportDroneWeaponLevelRef ml = Env.play.GetDroneWeaponLevelMax(_weapon);
            SupportDroneWeaponLevelRef il = Env.play.GetDroneWeaponLevelMin(_weapon);

            long finalXp = Utils.LongClamp(itemXP + xpGain, 0, ml.xp_req);
            bool animate = animDuration > 0;
            // At the top level, where there is no next level, the bar measures the last step from
            // nll to nl and shows it full; otherwise it measures from nl to the following level.
            // Example: nl.xp_req 100, next 250, itemXP 120 and xpGain 50 give nextRequirement 150,
            // value1 70 and value2 20, so the label reads 70/150 and the fractions are about 0.47
            // and 0.13.
            long nextRequirement = (onl == null) ? nl.xp_req - nll.xp_req : onl.xp_req - nl.xp_req;
            // At the top level the second value is full when animating or when nothing is gained,
            // and empty otherwise.
            long finalXpValue2 = (onl == null) ? (((animate) || (xpGain <= 0)) ? nextRequirement : 0) : Utils.LongMax(itemXP - nl.xp_req, 0);
            long finalXpValue1 = (onl == null) ? nextRequirement : (finalXp - nl.xp_req);

            // Level arrows and the yellow colour appear only when the reached level differs from
            // the current one; an arrow turns 90 degrees for up and -90 for down.
            bool showUpgradableArrow = nl.level != cl.level;

            XpLevelLabel.nonLocalizedText = nl.level.ToString();
            XpLevelLabel.label.color = showUpgradableArrow ? ParamYellowColor : DefaultWhiteColor;
            XpLevelMaxLabel.nonLocalizedText = "/" + ml.level;
            XpArrow.gameObject.SetActive(showUpgradableArrow);
            XpArrow.localEulerAngles = new Vector3(0, 0, nl.level > cl.level ? 90 : -90);
            XpProgressBarLabel.nonLocalizedText = UIUtil.ToShortString(finalXpValue1) + "/" + UIUtil.ToShortString(nextRequirement);

            float frac = (float)finalXpValue1 / (float)nextRequirement;
            float fracNext = (float)finalXpValue2 / (float)nextRequirement;
            XpProgressBar.value1 = frac;
            XpProgressBar.twoValuesEnabled = !animate;
            if (animate)
            {
                UIAnimationPresets.SetValue2AndAnimate(XpProgressBar, frac, 0, animDuration);
            }
            else
            {
                XpProgressBar.value2 = fracNext;
            }

            float currentDamage = cl.damage;
            float newDamage = nl.damage;
            // Damage and cooldown count as changed only when they differ by more than 0.01.
            bool showUpgradableArrow2 = Mathf.Abs(newDamage - currentDamage) > 0.01f;

            float maxDamage = ml.damage;

            DamageLabel.nonLocalizedText = UIUtil.ToShortString(newDamage);
            DamageLabel.label.color = showUpgradableArrow2 ? ParamYellowColor : DefaultWhiteColor;

            DamageArrow.gameObject.SetActive(showUpgradableArrow2);
            DamageArrow.localEulerAngles = new Vector3(0, 0, newDamage > currentDamage ? 90 : -90);
            DamageProgressBarLabel.nonLocalizedText = UIUtil.GetLocalizedDamageParamName(_weapon.weapon_type);

            // Damage fractions are taken against the max level's damage; for example, 30 against a
            // max of 60 gives 0.5.
            float frac2 = newDamage / maxDamage;
            float frac2Next = currentDamage / maxDamage;

            DamageProgressBar.value1 = frac2;
            DamageProgressBar.twoValuesEnabled = !animate;
            if (animate)
            {
                UIAnimationPresets.SetValue2AndAnimate(DamageProgressBar, frac2, 0, animDuration);
            }
            else
            {
                DamageProgressBar.value2 = frac2Next;
            }

            float currentCooldown = cl.cooldown;
            float newCooldown = nl.cooldown;
            bool showArrow = Mathf.Abs(newCooldown - currentCooldown) > 0.01f;

            float minLevelCooldown = il.cooldown;

            CooldownLabel.nonLocalizedText = newCooldown.ToString();
            CooldownLabel.label.color = showArrow ? ParamYellowColor : DefaultWhiteColor;

            CooldownArrow.gameObject.SetActive(showArrow);
            CooldownArrow.localEulerAngles = new Vector3(0, 0, newCooldown > currentCooldown ? 90 : -90);
            // Cooldown is measured against the first level's cooldown instead; for example, 1.5
            // against 2 gives 0.75.
            float frac1 = newCooldown / minLevelCooldown;
            float frac1Next = currentCooldown / minLevelCooldown;

            CooldownProgressBar.value1 = frac1;
            CooldownProgressBar.twoValuesEnabled = !animate;
            if (animate)
            {
                UIAnimationPresets.SetValue2AndAnimate(CooldownProgressBar, frac1, 0, animDuration);
            }
            else
            {
                CooldownProgressBar.value2 = frac1Next;
            }

            // Power is yellow when the level changes; otherwise its colour shows whether this copy
            // has been upgraded.
            PowerLabel.label.color = showUpgradableArrow ? ParamYellowColor :
                (!Env.play.IsWeaponUpgraded((string)_weapon.id, _weaponInventoryIndex) ? DefaultPowerColor : UpgradedPowerColor);
            PowerLabel.nonLocalizedText = UIUtil.ToShortString(nl.power);
            PowerArrow.gameObject.SetActive(showUpgradableArrow);
            PowerArrow.localEulerAngles = new Vector3(0, 0, nl.level > cl.level ? 90 : -90);
        }

        /// <summary>
        /// Rebuilds the fuse slots and buy block from _fuseItems. When the current level object is
        /// the max level one, no slots, buy block or Fuse button are shown.
        /// </summary>
        private void InitFuseStats()
        {
            SupportDroneWeaponLevelRef l = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(_weapon, _weaponInventoryIndex);

            SupportDroneWeaponLevelRef ml = Env.play.GetDroneWeaponLevelMax(_weapon);

            bool maxLevel = (l == ml);


            // Old slot objects and their list entries are dropped together, so _fuseButtons holds
            // only the buttons built here.
            FuseItemsContainer.transform.DestroyChildren();
            _fuseButtons.Clear();

            if (!maxLevel)
            {
                // Always FUSE_ITEMS_FOR_WEAPON_COUNT_MAX slots; those past the end of _fuseItems
                // get null and show empty, and every slot opens the item picker through OnFuse.
                for (int i = 0; i < Consts.FUSE_ITEMS_FOR_WEAPON_COUNT_MAX; i++)
                {
                    AddFuseItemButton button = AddFuseItemButton.Create(FuseItemsContainer.transform);
                    button.Init((i >= _fuseItems.Count) ? null : _fuseItems[i], OnFuse);
                    _fuseButtons.Add(button);
                }
                FuseItemsContainer.Reposition();
            }

            // Prices appear only when items are selected: both currencies are priced, and the Fuse
            // button gives way to the two buy buttons.
            if ((_fuseItems.Count > 0) && (!maxLevel))
            {
                string tcCurrency = Env.play.rules.GetCurrencyRules().GetDroneFuseCurrency();
                string hcCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();

                long priceHC = Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, hcCurrency);
                long priceTC = Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, tcCurrency);

                BuyButtonHCLabel.nonLocalizedText = UIUtil.ToShortString(priceHC);
                BuyButtonTCLabel.nonLocalizedText = UIUtil.ToShortString(priceTC);


                BuyBlock.SetActive(true);

                SetupButton(FuseButton, visible: false);
                SetupButton(BuyButtonHC, visible: true);
                SetupButton(BuyButtonTC, visible: true);
            }
            else
            {
                BuyBlock.SetActive(false);
                SetupButton(FuseButton, visible: !maxLevel);
            }
        }

        /// <summary>
        /// Reached after the player accepts conversion in OnBuyForTC; starts the fuse in the
        /// drone-fuse currency with the conversion flag set.
        /// </summary>
        private void BuyTcWithConversion()
        {
            string tcCurrency = Env.play.rules.GetCurrencyRules().GetDroneFuseCurrency();
            StartCoroutine(FuseAnimationCoroutine(tcCurrency, true));
        }

        /// <summary>
        /// Checks the restriction rules first and shows that popup if they fail. Only then does it
        /// check affordability in the default conversion currency, with no conversion offer.
        /// </summary>
        private void BuyHc()
        {
            string hcCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();
            bool canFuse = Env.play.rules.CanFuseItemsByRestriction(_weapon, _weaponInventoryIndex, _fuseItems);
            if (canFuse)
            {
                bool canBuy = Env.play.rules.CanFuseItems(_weapon, _weaponInventoryIndex, _fuseItems, hcCurrency);
                if (canBuy)
                {
                    StartCoroutine(FuseAnimationCoroutine(hcCurrency, false));
                }
                else
                {
                    Env.play.ShowInsufficiencyOf(hcCurrency, false);
                }
            }
            else
            {
                TryShowRestrictionPopup();
            }
        }

        /// <summary>
        /// Redraws only the fuse slots and buy block; the stats and bars keep what the last Init or
        /// animation drew.
        /// </summary>
        private void Refresh()
        {
            InitFuseStats();
        }

        /// <summary>
        /// active, which defaults to true, sets full or 0.3 alpha and turns the collider on or off,
        /// so a button hidden with the default comes back clickable.
        /// </summary>
        private void SetupButton(UIWidget button, bool visible, bool active = true)
        {
            button.alpha = active ? 1 : 0.3f;
            button.collider.enabled = active;
            button.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Shows the popup only when CanFuseItemsByRestriction refuses; its upgrade choice opens
        /// SupportDroneScreen, and continue just closes it.
        /// </summary>
        private void TryShowRestrictionPopup()
        {
            bool canFuse = Env.play.rules.CanFuseItemsByRestriction(_weapon, _weaponInventoryIndex, _fuseItems);
            if (!canFuse)
            {
                GirlStandardDialog.Create(Strings.GetString("TITLE_YOU_CANT_FUSE"),
                                            Strings.GetString("TEXT_YOU_CANT_LEVEL_UP_DRONE_WEAPON_BECAUSE_DRONE_POWER_BECAME_LOWER_THIS_WEAPON_POWER"),
                                            Strings.GetString("LID_UPGRADE"),
                                            () =>
                                            {
                                                ScreensManager.Instance.SwitchTo<SupportDroneScreen>((s) => s.Init());
                                            },
                                            Strings.GetString("LID_CONTINUE"),
                                            () => { }
                                            );
            }
        }

        /// <summary>
        /// How the arrow beside a changed parameter shows when the parameter is highlighted.
        /// </summary>
        private enum UpgradableArrowTransitionOptions
        {
            NoArrow,
            From90
        }

        /// <summary>
        /// After the delay, the parameter's label turns to the highlight colour and, with From90,
        /// its arrow shows pointing up; then onComplete runs.
        /// </summary>
        private void AnimateHighlightTransition(Transform arrow, LabelLocalization label, UpgradableArrowTransitionOptions arrowOptions,
            float delay, Action onComplete)
        {
            // The change runs in its own coroutine, so callers do not wait; with delay 0 the
            // colour and arrow change within this call.
            StartCoroutine(HighlightTransitionCoroutine(arrow, label, arrowOptions, delay, onComplete));
        }

        private IEnumerator HighlightTransitionCoroutine(Transform arrow, LabelLocalization label, UpgradableArrowTransitionOptions arrowOptions,
            float delay, Action onComplete)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            if (arrowOptions == UpgradableArrowTransitionOptions.From90)
            {
                arrow.gameObject.SetActive(true);
                arrow.localEulerAngles = new Vector3(0, 0, 90);
            }
            label.label.color = ParamYellowColor;
            LangUtils.InvokeEvent(onComplete);
        }

    } // SupportDroneWeaponScreen class

} // namespace Zenmetor.ContractKiller3
