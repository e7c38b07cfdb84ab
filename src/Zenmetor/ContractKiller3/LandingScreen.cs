/*
 * Drives the home screen: on activation it binds the weapon panel, fills the supply, base, drone,
 * badge and bonus widgets, subscribes to supply and base-upgrade messages, and runs a chain of
 * popup checks. The supply and base handlers are also called directly during activation, so the
 * widgets show current values before any message arrives, and OnDeactivate drops every
 * subscription. Update counts frames down until IsInitialized turns true, tints the Google sign-in
 * button by sign-in state and periodically reruns the free-items setup. Button handlers mostly
 * switch screens or open dialogs. Supply collection uses a waiting flag that OnSupplyChanged
 * clears, and unread-mail counts fetched for the social badge are later handed to the social
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenmetor.Telbeto;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using Zenmetor.Plugins.ASocial;
using Action = System.Action;

namespace Zenmetor.ContractKiller3
{
	public class LandingScreen : BaseScreen, Message.ISubscriber, MessageBaseUpgraded.ISubscriber, MessageRewardEventsChanged.ISubscriber, MessageSupplyChanged.ISubscriber
	{
		/// <summary>
		/// Number of Update calls to wait before IsInitialized becomes true while the tutorial
		/// runs; outside the tutorial the counter starts at 0, so the first Update sets it.
		/// </summary>
		const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;
		/// <summary>
		/// Interval handed to _freeItemsUpdate.DoEvery in Update, which reruns
		/// SetupFreeItemsButtons on non-Amazon builds.
		/// </summary>
		const int FREE_ITEMS_UPDATE_TIME = 300;
		
		public LabelLocalization NetworkStatus;
		public WeaponsPanel WeaponPanel;
		public GameObject RightMovingPivot;
		public UISlider faucetsBar;
		public LabelLocalization faucetsNumbers;
		public Transform baseIconOffset;
		public LabelLocalization BaseNameLabel;
		public ItemStarsPlate BaseStarsPlate;
		public UIButton BaseUpgradeButton;
		public UIAnimationAutoPlay BaseUpgradeUnavailableAnimation;
		public LabelLocalization BasePowerLabel;
		public GameObject DroneAvailableRoot;
		public GameObject DroneUnavailableRoot;
		public LabelLocalization DronePowerLabel;
		public UIAnimationAutoPlay DroneHintAnimation;
		public LimitedTimeOfferPlate LTOPlate;
		public GameObject SyncPVPButton;
		public GameObject BonusPayoutButton;
		public LabelLocalization BonusPayoutLabel;
		public GameObject SupplyBadge;
		public LabelLocalization SupplyBadgeLabel;
		public Zenmetor.UIAnimation.UIAnimation SupplyHintAnimation;
		public GameObject SocialBadge;
		public LabelLocalization SocialBadgeLabel;
		public LockableButton SocialButton;
		public LockableButton FacebookButton;
		public UIButton GPGSButton;
		public UIButton GCButton;
		public LabelLocalization SkinStoreBadgeLabel;
		public BadgeVisual SkinStoreBadge;
		public LockableButton SkinStoreButton;
		public GameObject ThirdCurrencyIcon;
		public GameObject PlayerIconParent;
		public Transform  PlayerIconOffset;
		public GameObject PlayerModelParent;
		public ScreenModelRotator ModelRotator;
		public LockableButton EndlessModeButton;
		
		/// <summary>
		/// Set when a collect request is sent and cleared by OnSupplyChanged, so repeated taps
		/// while a request is pending don't send a second one.
		/// </summary>
		bool _isWaitingCollect = false;
		
		BaseDescriptor _baseDescription = null;
		DoRarely _freeItemsUpdate = new DoRarely();
		/// <summary>
		/// Id of the skin whose model or icon is currently spawned, which lets InitPlayerPanel skip
		/// re-spawning when the equipped skin hasn't changed.
		/// </summary>
		string _spawnedPlayerSkin = string.Empty;
		/// <summary>
		/// Set by SetOneTimeCollectAction; run by the next OnCollectFausets tap and then cleared,
		/// so it fires once.
		/// </summary>
		Action _oneTimeCollectAction = null;
		
		int _framesBeforeInit = 0;
		bool _initialized = false;
		MoreGamesService _serviceType;
		
		/// <summary>
		/// Unread mail counts per subject, filled by OnMailReceived; the first two are passed to
		/// SocialScreen.Init when the social button is tapped.
		/// </summary>
		int _countOfBattleLogMails = 0;
		int _countOfChallengeLogMails = 0;
		int _countOfClanWarFightLogMails = 0;
		
		public override string TopPanelTitle
		{
			get {return "LID_LANDING_SCREEN_TITLE";}
		}
		
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.Home; } }
		
		public override bool IsCached()
		{ 
			return true;
		}
		
		public bool IsInitialized { get { return _initialized; } }
		
		protected override void OnActivate()
		{
			Env.playTime.ResetTimeScale();
			SupplyBadgeLabel.nonLocalizedText = "!";
			
			// The panel gets lambdas rather than lists or values, so each call reads the inventory
			// and powers as they are at that moment.
			WeaponPanel.Init(
				() => Env.play.rules.gameState.Inventory.GetEquippedWeaponIds().ToList(),
				(wRef) => Env.play.GetPower(wRef),
				(wRef) => Env.play.GetEvolvePower(wRef),
				(wRef) => Env.play.rules.IsWeaponEvolved(wRef.id));
			
			string serviceTypeString = Env.play.reference.GetString("more_games_service");
			// Enum.Parse throws if the reference string matches no MoreGamesService name; the
			// parsed value selects the branch in OpenMoreGames.
			_serviceType = (MoreGamesService)Enum.Parse(typeof(MoreGamesService), serviceTypeString);
			
			// On Amazon builds both more-games buttons are looked up by name across the scene and
			// removed.
			if (AJavaTools.Properties.IsBuildAmazon()) {
				GameObject home_btn_top_ON = GameObject.Find("MoreGamesButtonActive");
				GameObject home_btn_top_OFF = GameObject.Find("MoreGamesButtonUnactive");
				
				CustomAndroidUtils.Instance.ButtonRemoval(home_btn_top_ON);
				CustomAndroidUtils.Instance.ButtonRemoval(home_btn_top_OFF);
			}
			
			// Entry animations run only when the UI animation LOD is above 0; AddMissingComponent
			// reuses an existing component, so repeated activations don't stack animations on the
			// pivot.
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				NGUITools.AddMissingComponent<UIAnimationMoveHere>(RightMovingPivot).Setup(1500, 0, 0, 0.5f, EasingType.CircularOut).SetSkipFrame(2).ForcePlay();
				NGUITools.AddMissingComponent<UIAnimationAlphaPanel>(RightMovingPivot).Setup(0.5f, 1, 0.4f, 0.3f, EasingType.Linear).SetSkipFrame(2).ForcePlay();
			}
			
			// Each handler is called once before subscribing, so the widgets show current data now
			// and later changes are pushed by messages.
			OnSupplyChanged();
			GameMessenger.Get<MessageSupplyChanged>().Subscribe(this);
			
			OnBaseUpgraded();
			GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
			
			// Lock states must be set before the badge refreshes, because both refreshes check
			// IsLocked to decide whether a badge may show.
			SocialButton.SetLocked(TutorialProps.SocialLocked);
			FacebookButton.SetLocked(TutorialProps.FacebookLocked);
			RefreshSocialBadge();
			
			SkinStoreButton.SetLocked(TutorialProps.SkinStoreLocked);
			RefreshSkinStoreBadge();
			
			EndlessModeButton.SetLocked(TutorialProps.EndlessModeRedirectLocked);
			
			Env.clan.TryToShowClanSeasonStart();
			Env.clan.TryToShowClanWarTrophiesReward();
			
			// The Facebook update runs only when the SDK is initialized, the user is logged in and
			// the id is non-empty; the returned messages are cached on the wrapper's
			// AndroidGameServices.
			if (Env.facebookInit && Zenmetor.Plugins.ASocial.Facebook.IsLoggedIn() && !string.IsNullOrEmpty(Zenmetor.Plugins.ASocial.Facebook.GetID()))
			{
				Env.play.FBUpdate((resp) => 
				{
					Debug.Log("DDD: FBUpdate response");
					// The response can arrive after the wrapper instance is gone, in which case
					// nothing is cached.
					if (ASocial_Wrapper.Instance == null) return;
					Debug.Log("DDD: FBUpdate response 1 " + resp.messages.Count());
					ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages = resp.messages;
					if (ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages != null && ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages.Count > 0) {
						Debug.Log ("DDD: Rewards received");
					}
				});
				Env.events.TryShowFBRewards();
			}
			
			// Each TryToShow call decides on its own whether its popup or dialog is due, so this
			// block may show none, one or several.
			Env.offers.TryShowLimitedTimeOfferPopup();
			Env.play.TryToShowCVAOffer();
			
			Env.play.TryToShowPresentationEarlyUnlockPopup();
			
			Env.play.TryToShowPVPEventRewardDialogs();
			Env.play.TryToShowClanWarsRewardDialog();
			
			Env.play.TryToShowSDExplanationDialog();
			
			Env.rewardEvents.TryToShowAlert();
			Env.rewardEvents.TryToShowRewards();
			
			LTOPlate.Refresh();
			
			OnRewardEventsChanged();
			
			Env.localMail.ShowLocalMail();
			
			// Initialization restarts on every activation: outside the tutorial the counter is 0
			// and the first Update takes it to -1 and sets the flag; in the tutorial it takes five
			// Updates.
			_initialized = false;
			_framesBeforeInit = 0;
			if (TutorialProps.InProgress)
			{
				_framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
			}
			
			// The same tutorial flag disables the upgrade button and shows the "unavailable"
			// animation object, so exactly one of the two states is visible.
			NGUIExtensions.SetEnabled(BaseUpgradeButton, !TutorialProps.BaseUpgradeLockedOnScreen);
			if (BaseUpgradeUnavailableAnimation != null)
				BaseUpgradeUnavailableAnimation.gameObject.SetActive(TutorialProps.BaseUpgradeLockedOnScreen);
			
			InitSupportDronePanel();
			
			// The coroutine is started on EnvComponent's instance, so it is tied to that object's
			// lifetime rather than to this screen's GameObject.
			EnvComponent.Instance.StartCoroutine(EnvComponent.Instance.LandingScreenActions());
			
			// AdColony PreloadVideoFreeItems
			if (AAds_Wrapper.Instance != null && !AAds_Wrapper.Instance.IsVideoAdPreloaded("ad_colony_offer_free_items_zone_id_" + Env.ids.envName.ToString().ToLower()))
				AAds_Wrapper.Instance.PreloadVideoAd("ad_colony_offer_free_items_zone_id");
			
			// Direct child used as the parent for the sign-in or GameCircle button created below.
			Transform anchor = transform.FindChild("AnchorTopLeft");
			
			// If no GPGS button is assigned, the prefab is instantiated under the anchor and the
			// UIButton whose tweenTarget is named Icon is kept.
			if (AJavaTools.Properties.IsBuildGoogle())
			{
				if (GPGSButton == null) {
					GameObject go_GPGSButton = Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_SignIn_Button") as GameObject) as GameObject;
					go_GPGSButton.transform.parent							= anchor;
					go_GPGSButton.transform.localPosition					= new Vector3(0,-1010 ,0);
					var GO_Buttons	= go_GPGSButton.GetComponents<UIButton>();
					foreach (UIButton button in GO_Buttons)
					{
						if (button.tweenTarget.name == "Icon")
						{
							GPGSButton = button;
						}
					}
				}
				// The handler is added only when the list is empty, because OnActivate runs on
				// every activation and would otherwise register the click again each time.
				if (GPGSButton.onClick.Count.Equals(0))
				{
					GPGSButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnASocialButtonPressed)));
				}
			} else {
				// Non-Google builds do the same with the GameCircle button, keeping the first
				// UIButton on the prefab.
				if (GCButton == null) {
					GameObject go_GCButton = Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GameCircle_Button") as GameObject) as GameObject;
					go_GCButton.transform.parent							= anchor;
					go_GCButton.transform.localPosition						= new Vector3( 0, -1010 ,0);
					GCButton = go_GCButton.GetComponent<UIButton>();
				}
				if(GCButton.onClick.Count.Equals(0))
					GCButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnASocialButtonPressed)));
			}
			SetupFreeItemsButtons();
			// Hide SyncPVP button for release
			SyncPVPButton.SetActive(false);
		}
		
		/// <summary>
		/// Also called from OnDestroy, so subscriptions are dropped whether the screen is
		/// deactivated or destroyed.
		/// </summary>
		protected override void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
		
		/// <summary>
		/// The player panel is built on open rather than on activate, after the base open handling.
		/// </summary>
		public override void OnOpened()
		{
			base.OnOpened();
			
			InitPlayerPanel();
		}
		
		void OnDestroy() 
		{
			ASocial_Wrapper.Instance.AndroidGameServices.DestroyASocialButtons ();
			OnDeactivate();
		}
		
		/// <summary>
		/// Exactly one of the two drone roots is active; the power label is filled only when a
		/// drone exists.
		/// </summary>
		void InitSupportDronePanel()
		{
			SupportDroneRef currentSupportDrone = Env.play.rules.GetCurrentSupportDroneRef();
			bool hasDrone = currentSupportDrone != null;
			if (hasDrone)
			{
				DronePowerLabel.nonLocalizedText = Env.play.GetShownPower(currentSupportDrone).ToShortString();
			}
			
			DroneAvailableRoot.SetActive(hasDrone);
			DroneUnavailableRoot.SetActive(!hasDrone);
		}
		
		/// <summary>
		/// Clears the waiting flag so the next tap can collect again. The label reads
		/// collected/cap, with an NGUI color tag before the slash, and the badge shows only when
		/// the vault is full and the collect promotion isn't locked.
		/// </summary>
		public void OnSupplyChanged()
		{
			_isWaitingCollect = false;
			faucetsBar.SetValueAndAnimate( Env.supplyCollector.supplyPercent );
			string num_txt = string.Format("{0}[00d0ff]/{1}", Env.supplyCollector.collectedCount.ToShortString(), Env.supplyCollector.supplyCap.ToShortString());
			faucetsNumbers.nonLocalizedText = num_txt;
			SupplyBadge.SetActive( Env.supplyCollector.full && !TutorialProps.CollectSupplyPromotionLocked );
		}
		
		public void OnBaseUpgraded()
		{
			_baseDescription = Env.play.GetEquippedBaseDescriptor();
			
			if (baseIconOffset != null)
			{
				Transform currIcon = baseIconOffset.childCount > 0 ? baseIconOffset.GetChild(0) : null;
				// The icon child is named "tier" plus UpgradeTier, so it is replaced only on a
				// tier change: with "tier3" shown and UpgradeTier 4, the old icon is destroyed and
				// a new one is loaded and named "tier4".
				if (currIcon == null || currIcon.name != "tier" + _baseDescription.UpgradeTier)
				{
					//replace shown base
					if (currIcon != null) GameObject.Destroy(currIcon.gameObject);
					currIcon = Utils.LoadAndInstantiate(_baseDescription.GetUpgradeIconPath()).transform;
					currIcon.parent = baseIconOffset;
					currIcon.localPosition = Vector3.zero;
					currIcon.localRotation = Quaternion.identity;
					currIcon.localScale = Vector3.one;
					currIcon.name = "tier" + _baseDescription.UpgradeTier;
				}
			}
			
			BaseNameLabel.nonLocalizedText = _baseDescription.GetLocalizedName();
			BasePowerLabel.nonLocalizedText = Env.play.GetPower(_baseDescription).ToShortString();
			
			// Stars use Tier, while the icon above is keyed by UpgradeTier.
			BaseStarsPlate.SetCount(_baseDescription.Tier);
		}
			
		void OnClick()
		{
			ScreensManager.Instance.SwitchTo<BaseCategoriesScreen>();
		}
		
		public void SetOneTimeCollectAction(Action oneTimeCollectAction)
		{
			_oneTimeCollectAction = oneTimeCollectAction;
		}
		
		/// <summary>
		/// The countdown stops once the flag is set and restarts only when OnActivate resets it.
		/// </summary>
		void Update()
		{
			if (!_initialized)
			{
				_framesBeforeInit--;
				
				if (_framesBeforeInit <= 0)
				{
					_initialized = true;
				}
			}
			
			// While signed in, the button gets a fixed tint once (the white check avoids
			// reassigning it every frame); after signing out it goes back to its default color.
			if (AJavaTools.Properties.IsBuildGoogle() && (GPGSButton != null) && (GPGSButton.gameObject.activeInHierarchy))
			{
				if(PlayGameServices.IsSignedIn)
				{
					if (GPGSButton.defaultColor == Color.white) {
						Color bgrColor = new Color(122f/255f, 1f, 134f/255f);
						GPGSButton.defaultColor = bgrColor;
					}
				}
				else if (GPGSButton.defaultColor != Color.white)
				{
					GPGSButton.ResetDefaultColor();
				}
			}
			
			if (!AJavaTools.Properties.IsBuildAmazon() && _freeItemsUpdate.DoEvery(FREE_ITEMS_UPDATE_TIME)) {
				SetupFreeItemsButtons ();
			}
		}
		
		/// <summary>
		/// The equipped body skin is shown either as a rotatable 3D model or as an icon. A new
		/// model or icon is spawned only when the skin id differs from the last one spawned, while
		/// the model rotation is reset on every open.
		/// </summary>
		private void InitPlayerPanel()
		{
			PlayerBodySkinRef bodySkinRef = Env.play.reference.Get<PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());
			
			PlayerIconParent.SetActive(!bodySkinRef.modelInLanding);
			PlayerModelParent.SetActive(bodySkinRef.modelInLanding);
			ModelRotator.gameObject.SetActive(bodySkinRef.modelInLanding);
			
			if (bodySkinRef.modelInLanding)
			{
				if (!string.Equals(bodySkinRef.id, _spawnedPlayerSkin))
				{
					ModelRotator.RefreshModel(bodySkinRef.landingModelPrefab);
					_spawnedPlayerSkin = bodySkinRef.id;
				}
				ModelRotator.ResetRotation();
			}
			else
			{
				if (!string.Equals(bodySkinRef.id, _spawnedPlayerSkin))
				{
					PlayerIconOffset.DestroyChildren();
					GameObject icon = Utils.LoadAndInstantiate(bodySkinRef.landingIconPrefab);
					icon.PlaceUnderAndApplyLayer(PlayerIconOffset);
					_spawnedPlayerSkin = bodySkinRef.id;
				}
			}
			
			// Put the model hierarchy on the Default layer after any new model was spawned under
			// it.
			NGUITools.SetLayer(PlayerModelParent, LayerMask.NameToLayer("Default"));
		}
		
		/// <summary>
		/// Flies up to 10 clones of the top board's currency icon from this screen's icon to the
		/// top board, staggered so they finish about one second apart in total; nothing plays at UI
		/// animation LOD 0.
		/// </summary>
		void PlaySupplyCollectAnimation(float crystals)
		{
			crystals = Mathf.Min(crystals, 10);
			
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod <= 0)
			{
				return;
			}
			
			var parent = ScreensManager.Instance.TopBoard.transform;
			
			GameObject prefab = ScreensManager.Instance.TopBoard.ThirdCurrencyIcon.gameObject;
			
			// Both positions are converted into the top board's local space, because the clones
			// are placed under it and animated in local coordinates.
			Vector3 startPos = parent.InverseTransformPoint(ThirdCurrencyIcon.transform.position);
			Vector3 endPos = parent.InverseTransformPoint(prefab.transform.position);
			
			// Spacing between icon starts: with 5 icons dt = 1/4, so they start at 0, 0.25, 0.5,
			// 0.75 and 1.0.
			float dt = Mathf.Min(1.0f / Mathf.Max(crystals - 1, 1));
			for(int i = 0; i < crystals; ++i)
			{
				float time = i * dt;
				
				var icon = Instantiate(prefab) as GameObject;
				icon.PlaceUnder(parent);
				
				icon.AddComponent<UIAnimationMoveAbsolute>().Setup(startPos, endPos, time + 0.1f, 0.8f, EasingType.ExponentialOut).Play();
				icon.AddComponent<UIAnimationScaleAbsolute>().Setup(1.25f, 1f, time + 0.1f, 0.8f, EasingType.CircularOut).Play();
				icon.AddComponent<UIAnimationAlpha>().Setup(0, 1, time, 0.2f, EasingType.Linear).Play();
				// The fade-out starts at time + 0.7 and the clone destroys itself when it
				// finishes, so no icons are left behind.
				icon.AddComponent<UIAnimationAlpha>().Setup(1, 0, 0, 0.2f, EasingType.Linear).SetDelayBeforeStart(time + 0.7f).SetOnFinish(() => 
				{
					Destroy(icon);
				}).Play();
			}
		}
		
		void OpenMoreGames()
		{
			switch (_serviceType)
			{
				case MoreGamesService.AdColony:
					// If the zone has a video, the click is logged to analytics and the video is
					// shown; otherwise an OK dialog says no video is available.
					if (Env.videoAds.IsAdColonyVideoAvailableByZone(Env.ids.adColonyMoreGamesZoneID))
					{
						Env.gameAnalytics.AD__AD_CLICKED(Analytics.AD_Partners.ADCOLONY, "MoreGamesNonCVA");
						Env.videoAds.ShowAdColonyVideoAvailableByZone(Env.ids.adColonyMoreGamesZoneID, false);
					}
					else
					{
						string title = Strings.GetString("LID_NO_VIDEO_AVAILABLE_TITLE");
						string message = Strings.GetString("LID_NO_VIDEO_AVAILABLE_MESSAGE");
						StandardDialog.CreateOK(title, message, null);
					}
					break;
				case MoreGamesService.PlayHaven:
					break;
			}
		}
		
		/// <summary>
		/// The badge uses the store item's text and colors only when such an item exists and the
		/// button isn't locked; Refresh(null) clears it.
		/// </summary>
		void RefreshSkinStoreBadge()
		{
			StoreItemRef skinPlateForReview = Env.play.GetSkinStoreItemWithBadgeInStore();
			bool showBadge = skinPlateForReview != null && !SkinStoreButton.IsLocked();
			if (showBadge)
			{
				string badgeText = Strings.GetString(skinPlateForReview.Get_lid_store_badge_text());
				SkinStoreBadge.Refresh(badgeText, skinPlateForReview.Get_category_badge_color(), skinPlateForReview.Get_category_badge_text_color());
			}
			else
			{
				SkinStoreBadge.Refresh(null);
			}
		}
		
		/// <summary>
		/// Hides the badge, then waits until the mail service is idle before requesting mail with
		/// the listed tags; OnMailReceived recomputes the counts and shows the badge again if
		/// needed.
		/// </summary>
		void RefreshSocialBadge()
		{
			HideSocialBadge();
			
			// Zero the count of challenge attack battle log mails
			_countOfBattleLogMails = 0;
			_countOfChallengeLogMails = 0;
			
			List<string> tags = new List<string>()
			{
				MailType.Defense,
				MailType.DefenseBrag,
				MailType.Challenge_Defender,
				MailType.ChallengeDefenseBrag,
				
				MailType.ClanWars_Attacker,
				MailType.ClanWars_Defender
			};
			
			new ActionSequence(
				new ActionTrigger(() => Env.mail.IsInIdleState()),
				new ActionCall(() => Env.mail.GetMail(OnMailReceived, () => { }, 0, true, tags))
				).Start();
		}
		
		void HideSocialBadge()
		{
			SocialBadge.SetActive(false);
		}
		
		void OnMailReceived(GetMailResponse response)
		{
			// Unity's overloaded null check catches the case where this screen was destroyed
			// before the mail callback arrived.
			if (this == null || gameObject == null)
			{
				return;
			}
			
			if (response != null && response.messages != null)
			{
				if (gameObject.activeInHierarchy)
				{
					var battleLogMails = (response.messages == null ? Enumerable.Empty<MailMessage>() : response.messages.Where(m => m.isRead == false && m.subject == MailType.Defense));
					_countOfBattleLogMails = battleLogMails.Count();
					
					var challengeLogMails = (response.messages == null ? Enumerable.Empty<MailMessage>() : response.messages.Where(m => m.isRead == false && m.subject == MailType.Challenge_Defender));
					_countOfChallengeLogMails = challengeLogMails.Count();
					
					var clanWarLogMails = (response.messages == null ? Enumerable.Empty<MailMessage>() : response.messages.Where(m => m.isRead == false && m.subject == MailType.ClanWars_Defender));
					_countOfClanWarFightLogMails = clanWarLogMails.Count();
					
					// The badge shows the total of unread defense, challenge-defender and
					// clan-war-defender mails, and only while the social button is unlocked.
					bool show = (_countOfBattleLogMails + _countOfChallengeLogMails + _countOfClanWarFightLogMails > 0) && !SocialButton.IsLocked();
					SocialBadge.SetActive(show);
					SocialBadgeLabel.nonLocalizedText = (_countOfBattleLogMails + _countOfChallengeLogMails + _countOfClanWarFightLogMails).ToString();
					
					if (show)
					{
						// The battle log dialog opens either when new attack or clan-war logs
						// arrive and it hasn't been shown yet, or on the first mail fetch after
						// launch with unread challenge logs; for example counts 0, 2, 0 right
						// after launch open it.
						if ((!Env.staticData.NewAttackBattleLogShowed && _countOfBattleLogMails + _countOfClanWarFightLogMails > 0) ||
						    (Env.staticData.FirstMailsAfterLaunch && _countOfChallengeLogMails > 0))
						{
							Env.staticData.NewAttackBattleLogShowed = true;
							NewBattleLogDialog.Create(response.messages);
						}
					}
					
					// Cleared after any response handled while the screen is active, so the
					// after-launch challenge case applies only once.
					Env.staticData.FirstMailsAfterLaunch = false;
				}
			}
		}
		
		public void OnRewardEventsChanged()
		{
			string withoutADPaymentStr = null;
			string withADPaymentStr = null;
			
			// Checks both payout sources; the label prefers the watch-video payment text when it
			// is non-empty, and the button shows if either source is available.
			bool fwFreeAdvertise = Env.rewardEvents.TestFreeAdvertise(Services.FreeAdvertise.Source.GetMore, out withoutADPaymentStr);
			bool fwADFreeAdvertise = Env.rewardEvents.TestFreeAdvertise(Services.FreeAdvertise.Source.WatchVideo, out withADPaymentStr);
			
			string strPayment = !string.IsNullOrEmpty(withADPaymentStr) ? withADPaymentStr : withoutADPaymentStr;
			BonusPayoutLabel.nonLocalizedText = Strings.GetStringFormat("LID_BONUS_PAYOUT", strPayment);
			
			BonusPayoutButton.SetActive(fwFreeAdvertise || fwADFreeAdvertise);
		}
		
		///////// OnPressButton /////////
		
		public void OnBonusPayoutTapped()
		{
			TopBoard.OpenBank();
		}
		public void OnSyncPVPTapped() { }
		public void OnTrapsInfoTapped() { TrapsInformationDialog.Create(); }
		
		/// <summary>
		/// The social screen gets the counts from the last mail fetch, and the badge is hidden as
		/// the screen switches.
		/// </summary>
		public void OnSocialTapped() 
		{
			ScreensManager.Instance.SwitchTo<SocialScreen>((s) =>
        	{
				s.Init(_countOfBattleLogMails, _countOfChallengeLogMails);
			});
			HideSocialBadge();
		}
		
		public void OnStoreSkinOldTapped() 
		{ 
			ScreensManager.Instance.SwitchTo<BodySkinStoreScreen>(s => s.Init());
		}
		
		/// <summary>
		/// Among owned body skins listed in the store, the one with the highest shown power is
		/// preselected. bestChoice is nulled after use, so the selection happens only on the first
		/// update callback.
		/// </summary>
		public void OnStoreSkinTapped() 
		{ 
			InventoryData inventory = Env.play.rules.gameState.Inventory;
			var categoryFilter = Env.play.GetCustomCategoryFilter("body_skin");
			var items = Env.play.GetStoreItemsInStore(si => categoryFilter(si) && inventory.HasItem(si.item.id), true);
			var bestChoice = items.Any() ? items.OrderByDescending(si => Env.play.GetShownPower(si.item, si.inventoryIndex)).FirstOrDefault() : null;
			
			ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsDefault("body_skin"), (s) => 
       		{
				if (bestChoice != null)
				{
					s.SelectAfterUpdate(bestChoice.item.id);
					bestChoice = null;
				}
			});
		}
		
		/// <summary>
		/// Redirects only when a matching endless mission exists; otherwise the tap does nothing.
		/// </summary>
		public void OnEndlessModeRedirectTapped()
		{
			MissionRef missionRef = StoreUtils.GetEndlessMissionFromChapter();
			if (missionRef != null)
			{
				StoreUtils.RedirectToEndless(missionRef);
			}
		}
		
		public void OnGetMoreGamesTapped()
		{
			AIAP_Wrapper.Instance.LauchGetMoreGames();
			Env.playhaven.MoreGames();
		}
		
		public void OnTestReceiveMail()
		{
			Services.MailOffline.TestReceiveMessage();
		}
		
		public void OnChangeNickname()
		{
			NicknameDialog.Create(null, null);
		}
		
		public void OnShowHiddenMissions() { }
		
		/// <summary>
		/// A pending one-time action runs first, with a fixed five-icon animation. The regular
		/// collect then runs if supply can be collected and no request is pending; otherwise, if
		/// the vault is full with items collected, the hint animation plays. The one-time action
		/// and a regular collect can both happen on the same tap.
		/// </summary>
		public void OnCollectFausets()
		{
			if (_oneTimeCollectAction != null)
			{
				_oneTimeCollectAction();
				_oneTimeCollectAction = null;
				PlaySupplyCollectAnimation(5);
			}
			
			if (Env.supplyCollector.canCollect && !_isWaitingCollect)
			{
				_isWaitingCollect = true;
				Env.play.CollectSupply((count) =>
				{
					PlaySupplyCollectAnimation(count / 20 + 1);
					SoundManager.SoundManager.Instance.GetEffect("gems_add").Play();
				});
			}
			else if (Env.supplyCollector.isVaultFull && Env.supplyCollector.collectedCount > 0 && SupplyHintAnimation != null)
			{
				SupplyHintAnimation.Play();
			}
		}
		
		public void OnBaseTierPressed()
		{
			ScreensManager.Instance.SwitchTo<UpgradesScreen>(s => s.Init(Env.play.GetEquippedBaseDescriptor()));
		}
		
		/// <summary>
		/// Without a drone the tap only plays a hint animation; with one it opens the drone screen.
		/// </summary>
		public void OnSupportDronePressed()
		{
			SupportDroneRef currentSupportDrone = Env.play.rules.GetCurrentSupportDroneRef();
			if (currentSupportDrone == null)
			{
				DroneHintAnimation.Play();
			}
			else
			{
				ScreensManager.Instance.SwitchTo<SupportDroneScreen>((s) => s.Init());
			}
		}
		
		public void OnBaseUpgradeUnavailableClick()
		{
			if (BaseUpgradeUnavailableAnimation != null)
				BaseUpgradeUnavailableAnimation.Play();
		}
		
		public void OnFreeItemsPressed()
		{
			FreeItemsDialog.Create();
		}
		
		public void OnFreeItemsUnactivePressed () {
			StandardDialog.CreateOK(Strings.GetString("LID_NO_VIDEO_AVAILABLE_TITLE"), Strings.GetString("LID_NO_VIDEO_AVAILABLE_MESSAGE"), null);
		}

		public void SetupFreeItemsButtons()
		{
		}
		
		public void SetMoreGamesNotification()
		{
		}


		/// <summary>
		/// On Google builds a signed-in player gets the popup and others are sent to sign in; every
		/// other build shows the leaderboards.
		/// </summary>
		void OnASocialButtonPressed()
		{
			ADebug.Log ("DDD: ASocial_Wrapper.OnASocialButtonPressed()");
			if (AJavaTools.Properties.IsBuildGoogle ())
			{
				if (PlayGameServices.IsSignedIn)
				{
					CustomAndroidUtils.Instance.drawPopUp();
				}
				else
				{
					PlayGameServices.SignIn();
				}
			}
			else
			{
				Amazon.ShowLeaderBoards();
			}
		}
	}
}
