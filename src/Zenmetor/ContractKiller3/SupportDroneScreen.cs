/*
 * Shows the current support drone's level, XP, health and power, lets the player pick items to
 * fuse into it, and pays for the fuse in one of two currencies. Init stores the selected fuse
 * items and the drone reference, then rebuilds the stats, progress bars, fuse buttons and
 * weapon-slot plates; the buy handlers and the fuse coroutine read those same fields later. A buy
 * request either starts FuseAnimationCoroutine, offers a currency conversion, or shows an
 * insufficiency or restriction popup. The coroutine locks input and screen switching, animates
 * each item into the XP bar, performs the fuse, then calls Init again to show the new state.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneScreen : BaseScreen, IPurchaisingScreen, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageIAPPurchaised.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		private const float SLOT_SPACING_X = 0f;
		public GameObject TopLeftBlock;
		public LabelLocalization ItemName;
		public LabelLocalization PowerLabel;
		public LabelLocalization MaxPowerLabel;
		public Transform PowerArrow;
		public UIGrid SlotsContainer;
		public StoreScreenModelRotator ModelRotator;
		public UIWidget FuseButton;
		public UIGrid FuseItemsContainer;
		public GameObject BuyBlock;
		public UIWidget BuyButtonTC;
		public LabelLocalization BuyButtonTCLabel;
		public UIWidget BuyButtonHC;
		public LabelLocalization BuyButtonHCLabel;
		public UITwoValuesSlider HealthProgressBar;
		public LabelLocalization HealthLabel;
		public Transform HealthArrow;
		public UITwoValuesSlider XpProgressBar;
		public LabelLocalization XpLevelLabel;
		public LabelLocalization XpProgressBarLabel;
		public LabelLocalization XpLevelMaxLabel;
		public Transform XpArrow;
		public Color ParamYellowColor;
		public Color ParamOrangeColor;
		public Color DefaultPowerColor;
		public Color UpgradedPowerColor;
		public Color DefaultNumberColor;
		public GameObject Blocker;
		/// <summary>
		/// Rebuilt by InitFuseStats on every refresh; FuseAnimationCoroutine walks it to find the
		/// buttons that hold items.
		/// </summary>
		private List<AddFuseItemButton> _fuseButtons = new List<AddFuseItemButton>();
		/// <summary>
		/// Runs once on the next info button press and is then cleared, unlike the close handler,
		/// which is passed to every help dialog.
		/// </summary>
		private System.Action _oneTimeInfoOpenHandler;
		private System.Action _oneTimeInfoCloseHandler;
		/// <summary>
		/// Set for the whole run of FuseAnimationCoroutine so that a second buy tap cannot start a
		/// second fuse.
		/// </summary>
		private bool _isAnimating;
		private SupportDroneRef _supportDroneRef;
		/// <summary>
		/// The selection also goes to FuseItemsScreen through OnFuse; the parameterless Init
		/// replaces it with an empty list.
		/// </summary>
		private List<FuseItemData> _fuseItems;
		public override string TopPanelTitle
		{
			get
			{
				return "LID_SUPPORT_DRONE_SCREEN_TITLE";
			}
		}
		public override BottomBoard.Category BottomBoardCategory
		{
			get
			{
				return BottomBoard.Category.None;
			}
		}
		/// <summary>
		/// Subscriptions last only while the screen is active, because OnDeactivate drops them all,
		/// so Refresh never runs on a hidden screen.
		/// </summary>
		protected override void OnActivate()
		{
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
			Env.playhaven.StoreLaunch();
		}
		protected override void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
		public void Init()
		{
			Init(new List<FuseItemData>());
		}
		/// <summary>
		/// Order matters: the drone reference must be fetched before the XP preview and the stat,
		/// bar and button builders, which all read it. The preview gain is drawn with no animation,
		/// so the bar shows the old and new fill together.
		/// </summary>
		public void Init(List<FuseItemData> fuseItems)
		{
			this._fuseItems = fuseItems;
			this._supportDroneRef = Env.play.rules.GetCurrentSupportDroneRef();
			long xpGain = Env.play.rules.GetItemsFuseXp(this._supportDroneRef, this._fuseItems);
			this.InitStats();
			this.InitProgressBars(xpGain, 0f);
			this.InitFuseStats();
			this.RefreshSlots();
			// Workaround for one device model: when a StoreBackground2 object exists, the screen's
			// background is moved to z = 1.
			if (SystemInfo.deviceModel.Equals("Amazon KFTT") && GameObject.Find("StoreBackground2"))
			{
				GameObject background = GameObject.Find("SupportDroneScreen(Clone)/Background/StoreBackground2");
				if (null != background)
				{
					Debug.Log("JXD: SupportDroneWeaponScreen StoreBackground2 found, changing z-position");
					background.transform.localPosition = new Vector3(background.transform.localPosition.x, background.transform.localPosition.y, 1f);
				}
			}
		}
		/// <summary>
		/// Builds the slot plates once when the component starts, in addition to the call made by
		/// Init.
		/// </summary>
		private IEnumerator Start()
		{
			this.RefreshSlots();
			yield return YieldWaiters.WaitForEndOfFrame;
			yield break;
		}
		/// <summary>
		/// Passed to every fuse button as its click action, so a tap on any slot opens the
		/// selection screen with the current drone and items.
		/// </summary>
		public void OnFuse()
		{
			ScreensManager.Instance.SwitchTo<FuseItemsScreen>(delegate(FuseItemsScreen s)
			{
				s.Init(this._supportDroneRef, 0, this._fuseItems);
			});
		}
		/// <summary>
		/// When a confirmation is needed, BuyHc runs only on OK; Cancel does nothing.
		/// </summary>
		public void OnBuyForHC()
		{
			CurrencyRef hCCurrency = Env.play.rules.GetCurrencyRules().GetHCCurrency();
			if (Env.play.NeedHcConfirmDialog(hCCurrency.id))
			{
				StandardDialog.CreateOKCancel(Strings.GetString("LID_HC_CONFIRM_TITLE"), Strings.GetString("LID_HC_CONFIRM_TEXT"), new System.Action(this.BuyHc), null);
				return;
			}
			this.BuyHc();
		}
		/// <summary>
		/// Three outcomes: a direct fuse, a conversion offer for the missing amount, or a failure
		/// message together with an insufficiency popup.
		/// </summary>
		public void OnBuyForTC()
		{
			string droneFuseCurrency = Env.play.rules.GetCurrencyRules().GetDroneFuseCurrency();
			string defaultConversionCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();
			if (Env.play.rules.CanFuseItems(this._supportDroneRef, -1, this._fuseItems, droneFuseCurrency))
			{
				base.StartCoroutine(this.FuseAnimationCoroutine(droneFuseCurrency, false));
				return;
			}
			// Reached when CanFuseItems fails. If the currency is enough, the block must come from
			// something other than price, so the restriction popup is tried instead.
			long itemsFusePriceForLevelUp = Env.play.rules.GetItemsFusePriceForLevelUp(this._supportDroneRef, -1, this._fuseItems, droneFuseCurrency);
			bool flag = Env.play.rules.HasEnoughCurrency(droneFuseCurrency, itemsFusePriceForLevelUp);
			if (!flag)
			{
				string text = droneFuseCurrency;
				long lackOfCurrency = Env.play.rules.GetLackOfCurrency(text, itemsFusePriceForLevelUp);
				if (Env.play.rules.IsConvertionAvailable(text, defaultConversionCurrency, lackOfCurrency))
				{
					TierCoefficientsRef tierCoeffForItemFuse = Env.play.GetTierCoeffForItemFuse(this._supportDroneRef);
					long convertedValue = Env.play.rules.GetConvertedValue(text, tierCoeffForItemFuse, defaultConversionCurrency, lackOfCurrency);
					// The conversion covers only lackOfCurrency, priced by the drone's tier
					// coefficients.
					Env.play.ShowCurrencyConvertDialog(text, lackOfCurrency, convertedValue, true, delegate(bool ok)
					{
						if (ok)
						{
							LangUtils.InvokeEvent(new System.Action(this.BuyTcWithConversion));
						}
						else
						{
							// Cancelling sends the same failure message as the case where no
							// conversion is available.
							GameMessenger.Get<MessageBuyOperationFailed>().Send();
						}
					});
					return;
				}
				GameMessenger.Get<MessageBuyOperationFailed>().Send();
				Env.play.ShowInsufficiencyOf(text, true);
				return;
			}
			else
			{
				this.TryShowRestrictionPopup();
			}
		}
		/// <summary>
		/// currency and conversion are passed unchanged to FuseToItem after the animation; the UI
		/// stays blocked until the end.
		/// </summary>
		private IEnumerator FuseAnimationCoroutine(string currency, bool conversion)
		{
			if (this._isAnimating)
			{
				yield break;
			}
			this._isAnimating = true;
			this.Blocker.SetActive(true);
			ScreensManager.Instance.IsSwitchEnabled = false;
			// Resets the bars to the current XP with no gain before items start flying in.
			this.InitProgressBars(0L, 0f);
			yield return new WaitForSeconds(0.3f);
			long xpGain = 0L;
			// Buttons without an item are skipped, so only selected items animate and add XP.
			foreach (AddFuseItemButton fuseButton in this._fuseButtons)
			{
				if (fuseButton.FuseItem != null)
				{
					if (fuseButton != null)
					{
						GameObject flyingGo = fuseButton.IconOffset.gameObject;
						// The icon is moved out of the button because the button is destroyed when
						// its own fade ends, and that would take the icon with it.
						flyingGo.transform.parent = this.FuseItemsContainer.transform;
						// The target is the level label's position in the icon's local space,
						// shifted by the icon's original offset.
						Vector3 positionTo = flyingGo.transform.InverseTransformPoint(this.XpLevelLabel.transform.position) + fuseButton.IconOffset.transform.localPosition;
						flyingGo.AddComponent<UIAnimationMoveAbsolute>().Setup((Vector2)flyingGo.transform.localPosition, (Vector2)positionTo, 0.1f, 0.3f, Zenmetor.UIAnimation.Interpolators.EasingType.ExponentialOut).Play();
						flyingGo.AddComponent<UIAnimationScaleAbsolute>().Setup(1.25f, 1f, 0.1f, 0.3f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut).Play();
						flyingGo.AddComponent<UIAnimationAlpha>().Setup(0, 1, 0f, 0.15f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play();
						var animFadeOut = flyingGo.AddComponent<UIAnimationAlpha>().Setup(1, 0, 0f, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).SetDelayBeforeStart(0.3f).Play();
						fuseButton.gameObject.AddComponent<UIAnimationAlpha>().Setup(1, 0, 0f, 0.15f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).SetDelayBeforeStart(0f).SetOnFinish(() => { Destroy(fuseButton.gameObject); }).Play();
						// Waits for the fade-out (0.3 s delay plus 0.2 s) so that the icon is
						// destroyed only once it is invisible.
						while (animFadeOut.isPlaying)
						{
							yield return YieldWaiters.WaitForEndOfFrame;
						}
						Destroy(flyingGo);
					}
					SupportDroneLevelRef currentViewLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(_supportDroneRef, Env.play.rules.GetUpgradableLevelItemXP(_supportDroneRef, 0) + xpGain);
					long xpNow = Env.play.rules.GetUpgradableLevelItemXP(_supportDroneRef, 0) + xpGain;
					// XP after adding only this one item to the XP already shown.
					long endXpGain = xpNow + Env.play.rules.GetItemsFuseXp(_supportDroneRef, new List<FuseItemData>() { fuseButton.FuseItem });
					SupportDroneLevelRef endViewLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(this._supportDroneRef, endXpGain);
					// XP beyond the last level gives no level, so the max level is used as the
					// end.
					if (endViewLevel == null)
						endViewLevel = Env.play.GetDroneLevelMax();
					// Splits this item's gain at each level boundary. Example: xpNow 90, next
					// level needs 100, end level needs 150, endXpGain 170 gives steps 9, 1, 49, 1,
					// 20, so the bar fills to just below each threshold and then ticks over.
					List<long> gainIterations = new List<long>();
					if (endViewLevel.level > currentViewLevel.level)
					{
						SupportDroneLevelRef nextViewLevel = Env.play.rules.GetUpgradableLevelNext(currentViewLevel);
						while (!ReferenceEquals(nextViewLevel, endViewLevel))
						{
							long gain = nextViewLevel.xp_req - 1 - xpNow;
							gainIterations.Add(gain);
							xpNow += gain;
							gainIterations.Add(1);
							xpNow += 1;
							nextViewLevel = Env.play.rules.GetUpgradableLevelNext(nextViewLevel);
						}
						if (ReferenceEquals(nextViewLevel, endViewLevel))
						{
							long gain = nextViewLevel.xp_req - 1 - xpNow;
							gainIterations.Add(gain);
							xpNow += gain;
							gainIterations.Add(1);
							xpNow += 1;
						}
						// Any XP left past the last crossed threshold becomes one final step.
						if (endXpGain > xpNow)
							gainIterations.Add(endXpGain - xpNow);
					}
					else gainIterations.Add(endXpGain - xpNow);
					foreach(long gain in gainIterations)
					{
						// One-point boundary ticks play quickly (0.03 s); larger steps take 0.2 s.
						float progressbarnimLength = gain <= 1 ? 0.03f : 0.2f;
						xpGain += gain;
						// xpGain accumulates across items, so each call shows the running total of
						// all items animated so far.
						this.InitProgressBars(xpGain, progressbarnimLength);
						yield return new WaitForSeconds(progressbarnimLength);
						yield return YieldWaiters.WaitForEndOfFrame;
					}
				}
			}
			// fuse
			Env.play.FuseToItem(this._supportDroneRef, -1, this._fuseItems, currency, conversion);
			// Clears the selection and rebuilds every part of the screen from the post-fuse state
			// before unlocking input and switching.
			this.Init();
			this._isAnimating = false;
			Blocker.SetActive(false);
			ScreensManager.Instance.IsSwitchEnabled = true;
		}
		/// <summary>
		/// Runs after the player accepts the conversion dialog; the true flag is passed through to
		/// FuseToItem.
		/// </summary>
		private void BuyTcWithConversion()
		{
			string droneFuseCurrency = Env.play.rules.GetCurrencyRules().GetDroneFuseCurrency();
			base.StartCoroutine(this.FuseAnimationCoroutine(droneFuseCurrency, true));
		}
		/// <summary>
		/// The max power label always shows the max level's power. The weapons are attached only
		/// after the model rotator has loaded the drone model, through the InitDroneWeapons
		/// callback.
		/// </summary>
		private void InitStats()
		{
			this.ItemName.nonLocalizedText = Strings.GetString("LID_SUPPORT_DRONE");
			SupportDroneLevelRef droneLevelMax = Env.play.GetDroneLevelMax();
			long power = droneLevelMax.power;
			this.MaxPowerLabel.nonLocalizedText = UIUtil.ToShortString(power);
			if (this._supportDroneRef != null)
			{
				this.ModelRotator.Init(this._supportDroneRef.prefab_store, new Action<GameObject>(this.InitDroneWeapons));
				return;
			}
			this.ModelRotator.Clear();
		}
		/// <summary>
		/// Places each equipped weapon's prefab on the loaded model. WeaponTypes and WeaponSlots
		/// are read as parallel lists: the index of the matching weapon type selects the slot
		/// transform.
		/// </summary>
		private void InitDroneWeapons(GameObject modelGO)
		{
			StoreSupportDroneModel droneModel = modelGO.GetComponent<StoreSupportDroneModel>();
			if (droneModel != null)
			{
				List<SupportDroneWeaponRef> weapons = new List<SupportDroneWeaponRef>();
				List<SupportDroneWeaponLevelRef> lvls = new List<SupportDroneWeaponLevelRef>();
				Env.play.rules.GetEquippedSupportDroneWeaponsData().ForEach(delegate(SupportDroneWeaponData64 weap)
				{
					SupportDroneWeaponRef supportDroneWeaponRef = Env.play.reference.Get<SupportDroneWeaponRef>(weap.Id);
					weapons.Add(supportDroneWeaponRef);
					lvls.Add(Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(supportDroneWeaponRef, weap.Inventory_index));
				});
				foreach (SupportDroneWeaponRef current in weapons)
				{
					GameObject weaponGO = Utils.LoadAndInstantiate(current.prefab_player);
					int slotIndex = droneModel.WeaponTypes.FindIndex((DroneWeaponType wepType) => wepType == current.weapon_type);
					weaponGO.transform.localPosition = Vector3.zero;
					weaponGO.transform.localRotation = Quaternion.identity;
					Utils.PlaceUnderAndApplyLayer(weaponGO, droneModel.WeaponSlots[slotIndex]);
				}
			}
		}
		/// <summary>
		/// Previews XP plus xpGain against the saved state. When not animating, value1 shows the
		/// new fill and value2 the old fill. When animating, the second value is hidden and the
		/// preset animates the bar over animDuration.
		/// </summary>
		private void InitProgressBars(long xpGain, float animDuration = 0f)
		{
			// init vars
			SupportDroneLevelRef currentViewLevelOrig = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(_supportDroneRef, -1);
			long xpNowOrig = Env.play.rules.GetUpgradableLevelItemXP(_supportDroneRef, -1);
			SupportDroneLevelRef currentViewLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(_supportDroneRef, xpNowOrig + xpGain);
			SupportDroneLevelRef nextViewLevel = Env.play.rules.GetUpgradableLevelNext(currentViewLevel);
			// The level just below the current threshold; its requirement gives the bar's range at
			// max level, where no next level exists.
			SupportDroneLevelRef prevViewLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(_supportDroneRef, currentViewLevel.xp_req - 1);
			SupportDroneLevelRef maxLevel = Env.play.GetDroneLevelMax();
			long clampedXpNow = Utils.LongClamp(xpNowOrig + xpGain, 0, maxLevel.xp_req);
			bool isAnimating = animDuration > 0;
			// Example: current level needs 100 and next needs 150, so the range is 50; at max
			// level the last step's width is used instead.
			long viewLevelRange = nextViewLevel == null ? currentViewLevel.xp_req - prevViewLevel.xp_req : nextViewLevel.xp_req - currentViewLevel.xp_req;
			// The saved XP's position inside the previewed level, floored at 0, so a previewed
			// level-up puts the old marker at the bar's start. Example: saved 120 with gain 10
			// gives 20 of 50 (0.4), while xpInLevel is 30 (0.6).
			long xpInLevelOrig = nextViewLevel == null ? (isAnimating || xpGain <= 0 ? viewLevelRange : 0) : Utils.LongMax(xpNowOrig - currentViewLevel.xp_req, 0);
			long xpInLevel = nextViewLevel == null ? viewLevelRange : clampedXpNow - currentViewLevel.xp_req;
			// Drives the yellow highlight and the arrows on both the level and the power display.
			bool newLevelReached = currentViewLevel.level != currentViewLevelOrig.level;
			// level
			XpLevelLabel.nonLocalizedText = currentViewLevel.level.ToString();
			XpLevelLabel.label.color = newLevelReached ? ParamYellowColor : DefaultNumberColor;
			XpLevelMaxLabel.nonLocalizedText = "/" + maxLevel.level;
			XpArrow.gameObject.SetActive(newLevelReached);
			// Points up (90) for a higher level and down otherwise; the arrow is only shown when
			// the level changed.
			XpArrow.localEulerAngles = new Vector3(0f, 0f, currentViewLevel.level <= currentViewLevelOrig.level ? -90 : 90);
			// xp
			XpProgressBarLabel.nonLocalizedText = UIUtil.ToShortString(xpInLevel) + "/" + UIUtil.ToShortString(viewLevelRange);
			float xpFillAmountOrig = (float)(xpInLevel) / (float)(viewLevelRange);
			float longFilledAmountOrig = (float)(xpInLevelOrig) / (float)(viewLevelRange);
			XpProgressBar.value1 = xpFillAmountOrig;
			XpProgressBar.twoValuesEnabled = !isAnimating;
			if (isAnimating)
			{
				UIAnimationPresets.SetValue2AndAnimate(XpProgressBar, xpFillAmountOrig, 0, animDuration);
			}
			else
			{
				XpProgressBar.value2 = longFilledAmountOrig;
			}
			// health
			float health1Orig = currentViewLevelOrig.health;
			float health = currentViewLevel.health;
			// Health values are floats, so a difference under 0.01 counts as unchanged.
			bool newHealthReached = Mathf.Abs(health - health1Orig) > 0.01f;
			HealthLabel.nonLocalizedText = UIUtil.ToShortString((long)health);
			HealthLabel.label.color = newHealthReached ? ParamYellowColor : DefaultNumberColor;
			HealthArrow.gameObject.SetActive(newHealthReached);
			HealthArrow.localEulerAngles = new Vector3(0f, 0f, health > health1Orig ? 90f : -90f);
			// Both fills are fractions of the max level's health.
			float healthFillAmount = health / maxLevel.health;
			float lastHealthFilledAmount = health1Orig / maxLevel.health;
			HealthProgressBar.value1 = healthFillAmount;
			HealthProgressBar.twoValuesEnabled = !isAnimating;
			if (isAnimating)
			{
				UIAnimationPresets.SetValue2AndAnimate(HealthProgressBar, healthFillAmount, 0f, animDuration);
			}
			else
			{
				HealthProgressBar.value2 = lastHealthFilledAmount;
			}
			// power
			PowerLabel.label.color = newLevelReached ? ParamYellowColor : (Env.play.IsDroneUpgraded(_supportDroneRef) ? UpgradedPowerColor : DefaultPowerColor);
			PowerLabel.nonLocalizedText = UIUtil.ToShortString(currentViewLevel.power);
			PowerArrow.gameObject.SetActive(newLevelReached);
			PowerArrow.localEulerAngles = new Vector3(0f, 0f, currentViewLevel.level <= currentViewLevelOrig.level ? -90 : 90);
		}
		/// <summary>
		/// At max level no fuse slots are built and the fuse button is hidden. Otherwise
		/// FUSE_ITEMS_FOR_DRONE_COUNT_MAX buttons are built, filled with the selected items in
		/// order, with the rest left empty.
		/// </summary>
		private void InitFuseStats()
		{
			SupportDroneLevelRef currentUpgradableLevel = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(this._supportDroneRef, -1);
			SupportDroneLevelRef droneLevelMax = Env.play.GetDroneLevelMax();
			// Compares the level references, not level numbers.
			bool maxLevel = currentUpgradableLevel == droneLevelMax;
			this.FuseItemsContainer.transform.DestroyChildren();
			this._fuseButtons.Clear();
			if (!maxLevel)
			{
				for (int i = 0; i < Consts.FUSE_ITEMS_FOR_DRONE_COUNT_MAX; i++)
				{
					AddFuseItemButton btn = AddFuseItemButton.Create(FuseItemsContainer.transform);
					btn.Init(i >= this._fuseItems.Count ? null : this._fuseItems[i], new Action(this.OnFuse));
					_fuseButtons.Add(btn);
				}
				this.FuseItemsContainer.Reposition();
			}
			if (this._fuseItems.Count > 0 && !maxLevel)
			{
				string droneFuseCurrency = Env.play.rules.GetCurrencyRules().GetDroneFuseCurrency();
				string defaultConversionCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();
				// The HC button shows the price in the default conversion currency; the TC button
				// shows it in the drone fuse currency.
				long itemsFusePriceForLevelUp = Env.play.rules.GetItemsFusePriceForLevelUp(this._supportDroneRef, -1, this._fuseItems, defaultConversionCurrency);
				long itemsFusePriceForLevelUp2 = Env.play.rules.GetItemsFusePriceForLevelUp(this._supportDroneRef, -1, this._fuseItems, droneFuseCurrency);
				this.BuyButtonHCLabel.nonLocalizedText = UIUtil.ToShortString(itemsFusePriceForLevelUp);
				this.BuyButtonTCLabel.nonLocalizedText = UIUtil.ToShortString(itemsFusePriceForLevelUp2);
				this.BuyBlock.SetActive(true);
				// With items selected, the fuse button is hidden and both buy buttons are shown.
				this.SetupButton(this.FuseButton, false, true);
				this.SetupButton(this.BuyButtonHC, true, true);
				this.SetupButton(this.BuyButtonTC, true, true);
				return;
			}
			// With nothing selected, the buy block is hidden and the fuse button is shown unless
			// the drone is at max level.
			this.BuyBlock.SetActive(false);
			this.SetupButton(this.FuseButton, !maxLevel, true);
		}
		/// <summary>
		/// Checks the restriction before price. A too-low balance here shows an insufficiency popup
		/// and offers no conversion.
		/// </summary>
		private void BuyHc()
		{
			bool flag = Env.play.rules.CanFuseItemsByRestriction(this._supportDroneRef, -1, this._fuseItems);
			string defaultConversionCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();
			if (flag)
			{
				bool flag2 = Env.play.rules.CanFuseItems(this._supportDroneRef, -1, this._fuseItems, defaultConversionCurrency);
				if (flag2)
				{
					base.StartCoroutine(this.FuseAnimationCoroutine(defaultConversionCurrency, false));
					return;
				}
				Env.play.ShowInsufficiencyOf(defaultConversionCurrency, false);
				return;
			}
			else
			{
				this.TryShowRestrictionPopup();
			}
		}
		/// <summary>
		/// active controls opacity (1 or 0.3) and whether the collider takes taps; visible turns
		/// the whole object on or off.
		/// </summary>
		private void SetupButton(UIWidget button, bool visible, bool active = true)
		{
			button.alpha = (active ? 1 : 0.3f);
			button.collider.enabled = active;
			button.gameObject.SetActive(visible);
		}
		public void OnOverrideChanged()
		{
			this.Refresh();
		}
		public void OnIAPPurchaised()
		{
			this.Refresh();
		}
		/// <summary>
		/// Rebuilds the buttons, prices and slot plates, but not the stats or progress bars.
		/// </summary>
		private void Refresh()
		{
			this.InitFuseStats();
			this.RefreshSlots();
		}
		/// <summary>
		/// The id and amount are ignored; any currency change re-prices the buttons.
		/// </summary>
		public void OnCountableAmountChanged(string id, long amount)
		{
			this.Refresh();
		}
		/// <summary>
		/// One plate for each weapon slot reference, laid out so that together they span the screen
		/// width, for example four slots each take a quarter.
		/// </summary>
		private void RefreshSlots()
		{
			this.SlotsContainer.transform.DestroyChildren();
			List<SupportDroneWeaponSlotRef> all = Env.play.reference.GetAll<SupportDroneWeaponSlotRef>();
			using (List<SupportDroneWeaponSlotRef>.Enumerator enumerator = all.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SupportDroneWeaponSlotRef current = enumerator.Current;
					SupportDroneWeaponPlate supportDroneWeaponPlate = SupportDroneWeaponPlate.Create();
					Utils.PlaceUnderAndApplyLayer(supportDroneWeaponPlate.gameObject, this.SlotsContainer.transform);
					supportDroneWeaponPlate.Init(current);
				}
			}
			this.SlotsContainer.cellWidth = UIUtil.ScreenWidth() / all.Count;
			this.SlotsContainer.Reposition();
		}
		/// <summary>
		/// The open handler fires at most once, because it is cleared after the call.
		/// </summary>
		public void OnInfoButtonPressed()
		{
			if (null != this._oneTimeInfoOpenHandler)
			{
				this._oneTimeInfoOpenHandler();
				this._oneTimeInfoOpenHandler = null;
			}
			SupportDroneHelpDialog.Create().SetOneTimeButtonHandler(this._oneTimeInfoCloseHandler);
			this._oneTimeInfoOpenHandler = null;
		}
		public void SetOneTimeInfoHandlers(System.Action onOpenHandler, System.Action onCloseHandler)
		{
			this._oneTimeInfoOpenHandler = onOpenHandler;
			this._oneTimeInfoCloseHandler = onCloseHandler;
		}
		/// <summary>
		/// Shows nothing when the restriction check passes. The dialog's campaign button switches
		/// to PVECampaignScreen, and its continue button only closes the dialog.
		/// </summary>
		private void TryShowRestrictionPopup()
		{
			if (!Env.play.rules.CanFuseItemsByRestriction(_supportDroneRef, -1, _fuseItems))
				GirlStandardDialog.Create(Strings.GetString("TITLE_YOU_CANT_FUSE"), Strings.GetString("TEXT_YOU_CANT_LEVEL_UP_DRONE_BECAUSE_YOU_LEVEL_BECAME_LOWER_DRONE_LEVEL"), Strings.GetString("LID_CAMPAIGN"), () => { ScreensManager.Instance.SwitchTo<PVECampaignScreen>((Action<PVECampaignScreen>)null, true, false, false, (Action<PVECampaignScreen>)null); }, Strings.GetString("LID_CONTINUE"), () => { });
		}
	}
}
