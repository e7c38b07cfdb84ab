/*
 * Drives the top bar of the menu screens: level and experience bar, currency counters, energy
 * display, title, and the back, bank and settings buttons. Awake selects the regular currency
 * layout and subscribes to currency amount and currency mode messages. Start fills every display
 * once and subscribes to the remaining messages and to the Env.helpShift count event; OnDestroy
 * removes these subscriptions. Each screen calls Init to set its title and back action, and the
 * first call also plays the slide-in and fade animations. Update re-runs the badge, bank blinking
 * and energy bar checks every 60 seconds.
 */
using System;
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;


namespace Zenmetor.ContractKiller3
{
	public class TopBoard : MonoBehaviour, CurrencyAmountChangedMessage.ISubscriber,
												Message.ISubscriber,
												MessageBaseUpgraded.ISubscriber,
												MessageCurrencyMode.ISubscriber,
												MessageEnergyChanged.ISubscriber,
												MessageEnergyRestoreTimeRemaining.ISubscriber,
												MessageExperienceChanged.ISubscriber,
												MessageFourthCurrencyVisibility.ISubscriber,
												MessageIAPPurchaised.ISubscriber,
												MessageRewardEventsChanged.ISubscriber,
												MessageRobotokensVisibility.ISubscriber
	{
		#region Unity Fields

		public LabelLocalization LvlLabel;
		public UISlider ExpProgressBar;

		public LabelLocalization Title;

		public GameObject FirstReplacableCurrencyObject;
		public LabelLocalization FirstReplacableCurrencyLabel;
		public CurrencyIcon FirstReplacableCurrencyIcon;

		public GameObject SecondReplacableCurrencyObject;
		public LabelLocalization SecondReplacableCurrencyLabel;
		public CurrencyIcon SecondReplacableCurrencyIcon;

		public LabelLocalization HardCurrencyLabel;

		public GameObject ThirdCurrencyGroup;
		public CurrencyIcon ThirdCurrencyIcon;
		public LabelLocalization ThirdCurrencyLabel;
		public LabelLocalization ThirdCurrencyMaxLabel;
		public UISlider ThirdCurrencyBar;

		public GameObject FourthCurrency;
		public LabelLocalization FourthCurrencyLabel;

		public GameObject Robotokens;
		public LabelLocalization RobotokensLabel;

		public UITimerLabel EnergyTimer;
		public GameObject EnergyBar3;
		public GameObject EnergyBar6;

		public GameObject BackButton;

		public LockableButton BankButton;
		public LockableButton SettingsButton;

		public GameObject HelpShiftBadge;
		public LabelLocalization HelpShiftBadgeLabel;
		/// <summary>
		/// Holds the cached badge count. The starting value -1 differs from any non-negative count,
		/// so the first update with such a count is always applied.
		/// </summary>
		private int _settingsHaveUnreadedMessages = -1;

		public HideablePanel hideablePanel;

		#endregion


		#region Members

		private bool _backButtonEnabled = false;
		private System.Action _onBackEvent;

		private DoRarely _hsDoRarely = new DoRarely();

		/// <summary>
		/// These hold the currency ids for the two swappable slots. OnMessageCurrencyMode sets
		/// them, and UpdateCurrency matches incoming ids against them; a null or empty id hides the
		/// slot.
		/// </summary>
		private string _firstReplacableCurrency  = null;
		private string _secondReplacableCurrency = null;

		private MessageCurrencyMode.Mode _currencyMode = MessageCurrencyMode.Mode.Regular;

		/// <summary>
		/// _awake lets the first OnMessageCurrencyMode call from Awake run even though the mode
		/// equals the initial Regular value. _activated limits the entry animation to the first
		/// Init.
		/// </summary>
		private bool _awake = false;
		private bool _activated = false;

		#endregion


		#region Public Methods

		public void Init(System.Action onBack, string titleLid)
		{
			// The button must be enabled before the action is set, because SetBackAction hides the
			// button whenever _backButtonEnabled is false.
			SetBackButtonEnabled(true);
			SetBackAction(onBack);

			SetTitle(titleLid);

			UpdateExp();

			if (!_activated)
			{
				_activated = true;

				if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
				{
					NGUITools.AddMissingComponent<UIAnimationMoveHere>(gameObject)
							 .Setup(0f, 180f, 0f, 0.5f, Interpolators.EasingType.CircularOut)
							 .ForcePlay();
					NGUITools.AddMissingComponent<UIAnimationAlphaPanel>(gameObject)
							 .Setup(0f, 1f, 0f, 0.3f, Interpolators.EasingType.Linear)
							 .ForcePlay();
				}
			}

			bool isBankLocked = TutorialProps.BankDisabled;
			BankButton.SetLocked(isBankLocked);
			if (isBankLocked)
			{
				// A locked bank button is forced out of its blinking state.
				AnimateBankButton(false);
			}
			SettingsButton.SetLocked(TutorialProps.StoreLocked);

			// This flag stays true while this board exists; OnDestroy sets it back to false.
			CustomAndroidUtils.inMainMenu = true;
		}

		public void SetBackButtonEnabled(bool buttonEnabled)
		{
			_backButtonEnabled = buttonEnabled;
			// Disabling also clears the stored action. A later re-enable shows no back button
			// until SetBackAction is called again with an action.
			if (!_backButtonEnabled)
			{
				SetBackAction(null);
			}
		}

		public void SetBackAction(System.Action onBack)
		{
			_onBackEvent = onBack;

			// The button is shown only when back is enabled and a non-null action is given.
			bool backButtonEnabled = onBack != null;
			if (_backButtonEnabled == false)
			{
				backButtonEnabled = false;
			}
			BackButton.SetActive(backButtonEnabled);
		}

		public System.Action GetCurrentBackAction()
		{
			return _onBackEvent;
		}

		public void SetSettingsButton(bool enable)
		{
			SettingsButton.gameObject.SetActive(enable);
		}

		public void SetTitle(string titleLid)
		{
			Title.nonLocalizedText = Strings.GetString(titleLid);
		}

		public void Show(bool value)
		{
			hideablePanel.Show(value);
		}

		#endregion

		#region Static Functions

		public static void OpenBank()
		{
			// The video ad is preloaded and owned purchases are queried before the connection
			// check. The bank dialog opens only from the callback of CheckConnectionAndInvoke.
			if (AAds_Wrapper.Instance != null && !AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads"))
			{
				AAds_Wrapper.Instance.PreloadVideoAd("videoads");
			}

			AIAP_Wrapper.Instance.QueryOwnedItems ();

			Env.play.CheckConnectionAndInvoke (
				()=>
				{
					BankDialog.Create();
				});
		}

		#endregion

		// Internals: Unity

		#region Unity

		private void Awake()
		{
			// This runs before _awake is set, so the equality guard is skipped and the regular
			// slot ids are filled.
			OnMessageCurrencyMode(MessageCurrencyMode.Mode.Regular);

			GameMessenger.Get<CurrencyAmountChangedMessage>().Subscribe(this);
			GameMessenger.Get<MessageCurrencyMode>().Subscribe(this);

			_awake = true;
		}

		private void Start()
		{
			UpdateCurrencies();
			UpdateEnergy();
			UpdateExp();

			GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
			GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Subscribe(this);
			GameMessenger.Get<MessageExperienceChanged>().Subscribe(this);
			GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
			GameMessenger.Get<MessageFourthCurrencyVisibility>().Subscribe(this);
			GameMessenger.Get<MessageRobotokensVisibility>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);

			SetHelpShiftNotification(Env.helpShift.NotificationsCount);
			Env.helpShift.onNotificationsChangeCount +=
				SetHelpShiftNotification;

			// Both extra currencies start hidden until their visibility messages arrive.
			FourthCurrency.SetActive(false);
			Robotokens.SetActive(false);

			UpdateBankButtonAnimation();
		}

		private void OnDestroy()
		{
			CustomAndroidUtils.inMainMenu = false;
			Env.helpShift.onNotificationsChangeCount -=
				SetHelpShiftNotification;

			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnBackTapped()
		{
			// Taps do nothing while back is disabled or while the screen manager blocks switching.
			if (_backButtonEnabled && ScreensManager.Instance.IsSwitchEnabled)
			{
				_onBackEvent.Invoke();
			}
		}

		/// <summary>
		/// After a purchase, the energy bar variant is checked again against the max energy bonus.
		/// </summary>
		public void OnIAPPurchaised()
		{
			CheckMaxEnergyBonus();
		}

		public void OnRewardEventsChanged()
		{
			UpdateBankButtonAnimation();
		}

		public void OnCurrencyAmountChanged(string currency, long amount)
		{
			UpdateCurrency(currency);
		}

		public void OnFourthCurrencyVisibilityChanged(bool visible)
		{
			FourthCurrency.SetActive(visible);
		}

		public void OnRobotokensVisibilityChanged(bool visible)
		{
			Robotokens.SetActive(visible);
		}

		public void OnMessageCurrencyMode(MessageCurrencyMode.Mode mode)
		{
			// After Awake, a message carrying the current mode is ignored.
			if (_awake && _currencyMode == mode)
			{
				return;
			}

			_currencyMode = mode;

			Game.Server.CurrencyRules rules = Env.play.rules.GetCurrencyRules();
			switch (mode)
			{
			// PVP event: the first slot is cleared, so the vault group shows in its place, and the
			// second slot shows the invasion currency.
			case MessageCurrencyMode.Mode.PVPEvent:
				_firstReplacableCurrency = null;
				_secondReplacableCurrency = rules.GetInvasionEventCurrency();
				break;
			// Elite mode: both slots are filled, and the vault group is hidden because the first
			// slot is not the vault.
			case MessageCurrencyMode.Mode.Elite:
				_firstReplacableCurrency = rules.GetNanocrystals().id.ToString();
				_secondReplacableCurrency = rules.GetNanomaterials().id.ToString();
				break;
			// Regular mode: the first slot holds the vault id. UpdateCurrency treats that as not
			// visible, so the vault group with its bar is shown instead.
			default:
				_secondReplacableCurrency = rules.GetSCCurrency().id.ToString();
				_firstReplacableCurrency = rules.GetVaultCurrency ();
				break;
			}

			UpdateCurrencies();
		}

		public void OnEnergyChanged(int amount)
		{
			UpdateEnergy(amount);
		}

		public void OnEnergyRestoreTimeRemaining(int time)
		{
			// Negative remaining times are ignored and the timer keeps its last value.
			if (time >= 0)
			{
				EnergyTimer.UpdateTimer(time);
			}
		}

		public void OnExperienceChanged(int exp)
		{
			UpdateExp();
		}

		public void OnBaseUpgraded()
		{
			UpdateCurrencies();
		}

		public void OnEnergyPressed()
		{
			if(TutorialProps.IgnoreEnergyButton)
			{
				return;
			}

			EnergyDialog.Create();
		}

		public void OnPlusPressed()
		{
			OpenBank();
		}

		public void OnCurrencyHint(GameObject goRootWidget, GameObject goIconRoot)
		{
			UIWidget widget = goRootWidget.GetComponent<UIWidget>();
			CurrencyIcon icon = goIconRoot.GetComponent<CurrencyIcon>();

			// A missing widget, icon, currency id, reference entry or text id cancels the hint
			// without any message.
			if (widget == null
				|| icon == null
				|| string.IsNullOrEmpty(icon.currencyId))
			{
				return;
			}

			Model.CurrencyRef currency = Env.play.reference.Get<Model.CurrencyRef>((StringInterning.InternedString) icon.currencyId);
			if (currency == null)
			{
				return;
			}

			string lid = currency.lid;
			if (string.IsNullOrEmpty(lid))
			{
				return;
			}

			HintForUIElement.ShowHint(widget, lid, true, 40);
		}
		#endregion

		// Internals

		#region Updating

		private void UpdateCurrencies()
		{
			// Before game services start there is no currency data to read; Start or a later
			// message fills the labels.
			if (!Env.flags.Has(EnvFlags.GameServicesStarted)) { return; }

			// Each call also re-initializes the icons and the slot visibility, so these are
			// refreshed once per known currency.
			foreach (Model.CurrencyRef currency in Env.play.reference.GetAll<Model.CurrencyRef>())
			{
				UpdateCurrency(currency.id.ToString());
			}
		}

		private void UpdateCurrency(string currency)
		{
			Game.Server.CurrencyRules rules = Env.play.rules.GetCurrencyRules();

			// The order sets priority: fixed currencies are checked first, so an id that is both
			// the vault and the first slot updates only ThirdCurrencyLabel. An id matching no
			// branch changes no label but still refreshes the icons and visibility below.
			if (currency == rules.GetVaultCurrency())
			{
				UpdateCurrencyLabel (currency, ThirdCurrencyLabel);
			}
			else if (currency == rules.GetFCCurrency().id.ToString())
			{
				UpdateCurrencyLabel (currency, FourthCurrencyLabel);
			}
			else if (currency == rules.GetHCCurrency().id.ToString())
			{
				UpdateCurrencyLabel(currency, HardCurrencyLabel);
			}
			else if (currency == rules.GetRobotokensCurrency().id.ToString())
			{
				UpdateCurrencyLabel(currency, RobotokensLabel);
			}
			else if (currency == _firstReplacableCurrency)
			{
				UpdateCurrencyLabel(currency, FirstReplacableCurrencyLabel);
			}
			else if (currency == _secondReplacableCurrency)
			{
				UpdateCurrencyLabel(currency, SecondReplacableCurrencyLabel);
			}

			ThirdCurrencyIcon.Init(rules.GetVaultCurrency(), null);

			// The first slot counts as visible only when it holds a currency other than the vault.
			// ThirdCurrencyGroup is always shown in the opposite state, so exactly one of the two
			// occupies that place.
			bool firstReplacableCurrencyVisible = !string.IsNullOrEmpty (_firstReplacableCurrency)
				&& _firstReplacableCurrency != rules.GetVaultCurrency ();
			bool secondReplacableCurrencyVisible = !string.IsNullOrEmpty (_secondReplacableCurrency);

			FirstReplacableCurrencyIcon.Init (firstReplacableCurrencyVisible ? _firstReplacableCurrency : null, null);
			FirstReplacableCurrencyObject.SetActive (firstReplacableCurrencyVisible);

			ThirdCurrencyGroup.SetActive (!firstReplacableCurrencyVisible);

			SecondReplacableCurrencyIcon.Init (_secondReplacableCurrency, null);
			SecondReplacableCurrencyObject.SetActive (secondReplacableCurrencyVisible);
		}

		private void UpdateCurrencyLabel(string currencyId, LabelLocalization label)
		{
			if (!Env.flags.Has(EnvFlags.GameServicesStarted)) { return; }

			long amount = Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currencyId);
			UpdateCurrencyLabel(currencyId, label, amount);
		}

		private void UpdateCurrencyLabel(string currency, LabelLocalization label, long amount)
		{
			label.nonLocalizedText = amount.ToShortString();
			if (currency == Env.play.rules.GetCurrencyRules().GetVaultCurrency())
			{
				// The bar fill is the amount over the vault maximum; for example, 500 of 2000
				// gives 0.25.
				UIAnimationPresets.SetValueAndAnimate(ThirdCurrencyBar, amount / (float)Env.supplyCollector.maxVaultForSupply, 0.3f, 1f);
				UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyMaxLabel, (float)Env.supplyCollector.maxVaultForSupply, 0.3f, 1f,
					value => ((long)value).ToShortString());
			}
        }

		private void UpdateExp()
		{
			// Without game services, the label shows level -1 and the bar sits half full.
			int level = -1;
			float progress = 0.5f;

			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				level    = Env.play.rules.GetPlayerLevel();
				progress = Env.play.GetLevelProgress();
			}

			ExpProgressBar.value = progress;
			LvlLabel.nonLocalizedText = Strings.GetStringFormat("LID_PLAYER_LEVEL", level);
		}

		private void UpdateEnergy()
		{
			if (!Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				return;
			}

			UpdateEnergy(Env.play.rules.GetEnergy());
		}

		private void UpdateEnergy(int amount)
		{
			// Only a full energy pool changes the label, to the full text. Otherwise the text is
			// left to OnEnergyRestoreTimeRemaining.
			bool energyFull = amount >= Env.play.rules.GetMaxEnergy();
			if (energyFull)
			{
				EnergyTimer.Label.nonLocalizedText = Strings.GetString("LID_FULL");
			}
		}

		private void CheckMaxEnergyBonus()
		{
			bool isMaxEnergyBonus = Env.play.rules.IsMaxEnergyBonus();
			// The bars switch only when the active one disagrees with the bonus state: EnergyBar6
			// with the bonus, EnergyBar3 without.
			if ((isMaxEnergyBonus && EnergyBar3.activeSelf)
				|| (!isMaxEnergyBonus && EnergyBar6.activeSelf))
			{
				EnergyBar3.SetActive(!isMaxEnergyBonus);
				EnergyBar6.SetActive(isMaxEnergyBonus);
			}
		}

		#endregion

		#region HelpShift

		public void SetHelpShiftNotification(int notificationsCount)
		{
			UpdateHSBadge(notificationsCount);
		}

		private void AnimateBankButton(bool animate)
		{
			UIAnimationAutoPlay animationPlayer = BankButton.GetComponent<UIAnimationAutoPlay>();

			// The XOR acts only when the wanted state differs from whether the auto-play animation
			// is running, so repeated calls with the same value change nothing.
			bool needUpdateState = animate ^ animationPlayer.IsPlaying();
			if (needUpdateState)
			{
				Transform bgT = BankButton.transform.FindChild("BG");
				// The plain BG child and the Effect child are swapped, and the effect is visible
				// only while animating.
				bgT.gameObject.SetActive(!animate);

				Transform effectT = BankButton.transform.FindChild("Effect");
				effectT.gameObject.SetActive(animate);
				if (animate)
				{
					UITexture bgTexture = effectT.GetComponent<UITexture>();
					UIAnimationUITextureShaderFloat[] existingAnimations = effectT.GetComponentsInChildren<UIAnimationUITextureShaderFloat>(true);
					// Any shader animation already on the effect, including on inactive children,
					// is reused. Only the first blinking call builds the material and its looping
					// animation.
					UIAnimationUITextureShaderFloat iconAnimation = (existingAnimations != null && existingAnimations.Length > 0) ? existingAnimations[0] : null;
					if (iconAnimation == null)
					{
						Shader blinkingShader = Shader.Find("CK3/UI/StoreIconBlink");
						Material blinkingMaterial = new Material(blinkingShader);
						blinkingMaterial.SetColor("_EffectColor", new Color32(254, 197, 2, 255)); //yellow color
						float cycleDuration = 5.0f;
						Dictionary<string, float> parameters = new Dictionary<string, float>
						{
							{ "_Strength", 1.6f},
							{ "_TimeDelayX", 1.0f },
							{ "_TimeDelayY", 0.0f },
							{ "_TimeShift", 0.0f },
							{ "_TotalDuration", 4.0f },
							{ "_Duration", 1.0f},
							{ "_Speed", 1.0f},
							{ "TimeCycle", cycleDuration},
						};

						foreach (KeyValuePair<string, float> param in parameters)
						{
							blinkingMaterial.SetFloat(param.Key, param.Value);
						}
						bgTexture.material = blinkingMaterial;

						// The loop drives _RealTime from 0 to 8 over each 5-second cycle. Because
						// it ignores the time scale, it keeps running when the time scale is
						// changed or set to zero.
						if (cycleDuration > 0.0f)
						{
							// make it looped
							iconAnimation = bgTexture.gameObject.AddComponent<UIAnimationUITextureShaderFloat>();
							iconAnimation.looped = true;
							iconAnimation.ignoreTimeScale = true;
							iconAnimation.parameter = "_RealTime";
							iconAnimation.from = 0.0f;
							iconAnimation.to = 8.0f;
							iconAnimation.duration = cycleDuration;
						}
					}
					iconAnimation.Play();

					animationPlayer.Play();
				}
				else
				{
					animationPlayer.Stop();
				}
			}
		}

		private void UpdateBankButtonAnimation()
		{
			// When the bank is locked or the game is offline, the button stops blinking.
			if (BankButton.IsLocked() || !Env.Online)
			{
				AnimateBankButton(false);
				return;
			}

			bool animate = false;

			string sRewardType = string.Empty;
			bool isWatchVideoAvailable = Model.RefUtils.GetBool(Env.play.reference, "watch_video_button_enabled");
			bool isGetMoreAvailable = Model.RefUtils.GetBool(Env.play.reference, "get_more_button_enabled");

			//if 'Get more' button is enabled, and there is a Reward available then: blink, woohoo!
			if (isGetMoreAvailable)
			{
				// TestFreeAdvertise reports whether a reward is available from the Get More
				// source.
				animate = Env.rewardEvents.TestFreeAdvertise(Services.FreeAdvertise.Source.GetMore, out sRewardType);
			}

			if (!animate)
			{
				// only if 1) GetMore event was not processed or 2) it's disabled, let's go to the next check
				if (isWatchVideoAvailable)
				{
					try
					{
						// Videos count as available from Env.videoAds when doMobVideo is disabled,
						// or from doMobVideo when it is enabled.
						bool animateForVideoAds = (Env.videoAds.IsVideosAvailable() && !Env.doMobVideo.IsEnabled())
												  || (Env.doMobVideo.IsEnabled() && Env.doMobVideo.IsVideosAvailable);

						if (animateForVideoAds)
						{
							animate = Env.rewardEvents.TestFreeAdvertise(Services.FreeAdvertise.Source.WatchVideo, out sRewardType);
						}
					}
					catch (Exception e)
					{
						//don't bother the user with the exception, in worst case Store button will remain unlit
					}

				}
			}

			AnimateBankButton(animate);
		}

		/// Notifications: HelpShift / WhatsNewWindow
		private void UpdateHSBadge()
		{
			UpdateHSBadge(-1);
		}

		/// NotificationsCount should be < 0 to update if we need get notifications count from somewhere, or >= 0 to set custom
		private void UpdateHSBadge(int notificationCount)
		{
			// The badge count is the help notifications plus one when the what's-new badge is set;
			// for example, 2 notifications plus what's-new gives 3.
			bool checkWhatsNew = Env.play.IsWhatsNewHasBadge();
			int n = (notificationCount >= 0 ? notificationCount : Env.helpShift.NotificationsCount) + (!checkWhatsNew ? 0 : 1);

			// The label and visibility change only when the count changes, and a count of 0 or
			// less hides the badge.
			if (_settingsHaveUnreadedMessages != n)
			{
				_settingsHaveUnreadedMessages = n;
				HelpShiftBadge.SetActive(_settingsHaveUnreadedMessages > 0);
				HelpShiftBadgeLabel.nonLocalizedText = _settingsHaveUnreadedMessages.ToString();
			}
		}

		private void Update()
		{
			// These three checks rerun every 60 seconds, in addition to the messages that trigger
			// them.
			if (_hsDoRarely.DoEvery(60f))
			{
				UpdateHSBadge();
				UpdateBankButtonAnimation();
				CheckMaxEnergyBonus();
			}
		}

		public void OnSettingsTapped()
		{
			ScreensManager.Instance.SwitchTo<SettingsScreen>();
		}
		#endregion
	}
}
