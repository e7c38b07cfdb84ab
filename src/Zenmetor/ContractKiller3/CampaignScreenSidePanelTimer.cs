/*
 * Shows the side panel for a repeatable mission set that is waiting to reset, with a countdown to
 * the reset time and a store button that unlocks the set early. Init reads the reset time and
 * store item, rebuilds the buy button, and plays typing animations when the quality setting allows
 * them. Update ticks the countdown and hides the panel once the time passes. A successful purchase
 * unlocks the set and replaces this panel with the panel for the selected plate.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelTimer : CampaignScreenSidePanel
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelTimerReset";

		public LabelLocalization TitleLabel;
		public LabelLocalization TextLabel1;
		public LabelLocalization TextLabel2;
		public LabelLocalization TextLabel3;
		public UISprite MissionLine;
		public UIWidget Background;
		public LabelLocalization TimerLabel;
		public Transform BuyButtonPlace;

		private DateTime _timerFinishTime;
		private DoRarely _timerDoRarely = new DoRarely();
		private StoreItemRef _storeItem;
		private StoreBuyButton _buyButton;

		public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
		{
			return Create(parentScreen, PREFAB_PATH);
		}

		public override Vector2 GetSize()
		{
			return Background.localSize;
		}

		/// <summary>
		/// The play button stays locked on this panel. An existing buy button is destroyed first so
		/// that running Init again does not stack buttons.
		/// </summary>
		public override void Init(MissionRef mission, bool cheat)
		{
			base.Init(mission, cheat);

			_timerFinishTime = Env.play.GetTimeWhenMissionResets(mission);
			_storeItem = Env.play.GetStoreItemFor(mission.missions_set_ref);

			if (_buyButton != null)
			{
				Destroy(_buyButton.gameObject);
			}

			_buyButton = StoreBuyButton.CreateButton(_storeItem, BuyButtonPlace, (string currency, long price) =>
			{
				// On a successful purchase this unlocks the set, hides this panel and asks the
				// screen for the selected plate's panel again.
				Env.play.TryToBuy(_storeItem, currency, price, true, (item, curr, price_, withConv) =>
				{
					Env.play.UnlockRepeatableMissionsSet(item.id, curr, withConv);
					_campaignScreen.HideCurrentSidePanel();
					_campaignScreen.ShowSidePanelForSelectedPlate();
				});
			});

			// The animations are added only when uiAnimationsLod is above zero; otherwise the
			// labels show at once.
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				TitleLabel.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>()
				     .Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play();
				TextLabel1.gameObject.AddMissingComponent<UIAnimationTypingText>()
				     .Setup(0.7f, 0.5f, EasingType.Linear).Pause().Play();
				TextLabel2.gameObject.AddMissingComponent<UIAnimationTypingText>()
				     .Setup(1.1f, 0.5f, EasingType.Linear).Pause().Play();
				TextLabel3.gameObject.AddMissingComponent<UIAnimationTypingText>()
				     .Setup(1.5f, 0.5f, EasingType.Linear).Pause().Play();
				MissionLine.gameObject
				     .AddMissingComponent<UIAnimationScaleAbsolute>()
				     .Setup(new Vector2(0.1f, 1.0f), Vector2.one, 0.3f, 0.3f, EasingType.Linear)
				     .ForcePlay();
			}

			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
		}

		public void OnBuyButtonClicked()
		{		
		}
	
		void Update()
		{
			if (_timerDoRarely.DoEvery(1))
			{
				var utcNow = Env.serverTime.UtcNow;
				// Once the reset time has passed, the panel hides itself instead of showing a
				// negative countdown.
				if (utcNow > _timerFinishTime)
				{
					_campaignScreen.HideCurrentSidePanel();
				}
				else
				{
					var timerLeft = _timerFinishTime-utcNow;
					// TotalHours is shown, so a remaining time of a day or more keeps the whole
					// days in the hours: 1 day 02:00:00 displays as 26:00:00.
					TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timerLeft.TotalHours, timerLeft.Minutes, timerLeft.Seconds);
				}
			}
		}
	}
}
