/*
 * Runs the endless mode side panel on the campaign screen, which can be in one of five states: buy
 * a skin, equip a skin, count down a cooldown, ready to play, or choose a ticket. Create stores
 * the state, Init sets the group visibility and the play-button lock for it, and the Show methods
 * fill in each group. In the ready state the first play press only opens up to three ticket
 * plates. A bought and confirmed ticket is stored in _ticket, and OnPlayButton runs again to start
 * the mission with it. Update polls the cooldown and switches to the play state when the cooldown
 * ends.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelEndlessMode : CampaignScreenSidePanel
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelEndlessMode";

		/// <summary>
		/// Create sets the state, and afterwards only OfferTicket and Update change it.
		/// </summary>
		public enum Type
		{
			PURCHASE_SKIN,
			EQUIP_SKIN,
			READY_TO_PLAY,
			WAIT_FOR_COOLDOWN,
			CHOOSE_TICKET
		}
		
		public GameObject buyGroup;
		public GameObject playGroup;
		public GameObject infoGroup;
		public GameObject ticketGroup;

		public GameObject recruitButton;
		public GameObject equipButton;
		public GameObject unlockButton;

		public LabelLocalization hiScoreLabel;
		public LabelLocalization missionTitle;
		public LabelLocalization missionDescription;
		public LabelLocalization buyUnlockText;
		public LabelLocalization unlockPrice;

		public EndlessModeLeaderboardsPage leaderboard;
		public EndlessModeRewardsPage rewards;
		public Transform buyGroupIconParent;

		public UIGrid ticketsGrid;

		public DLCDownloadManager earlyUnlockDownloadManager;
		public DLCDownloadManager downloadManager;

		public UISprite[] topStrips;
		public UISprite[] leftStrips;
		public UISprite[] rightStrips;

		public Color accessedColor;
		public Color lockedColor;
		public Color accessedTextColor;
		public Color lockedTextColor;

		public UIWidget rightPanel;

		private List<BuyTicketPlate> _tickets = new List<BuyTicketPlate>();

		private Type _type;
		private bool _missionStarted = false;
		private bool _cheatMission;
		private bool _ticketsInitialized;
		/// <summary>
		/// Throttles the cooldown refresh in Update through DoEvery(1), so the label is not rebuilt
		/// every frame.
		/// </summary>
		private DoRarely _countDownRarely = new DoRarely();
		/// <summary>
		/// Set by ConfirmTicket, cleared on each Init, and copied into the mission descriptor when
		/// the mission starts.
		/// </summary>
		private TicketRef _ticket;
		private UIAnimationAutoPlay _ticketOfferAppearing;
		/// <summary>
		/// Path of the icon now under buyGroupIconParent, so CreateEarlyUnlockIcon skips the
		/// destroy and reload when the same path comes again.
		/// </summary>
		private string _oldEarlyUnlockIconPath = string.Empty;

		public Type type { get { return _type; } }

		protected override Vector3 GetLocalPosForPanel()
		{
			return new Vector3(0.0f, 0.0f, 0.0f);
		}

		protected override Vector3 GetOffsetScreenPosForPanel(float initXPos)
		{
			return new Vector3(initXPos + Utils.GetWidth(), 0.0f, 0.0f);
		}

		protected override void Awake()
		{
			base.Awake();
			buyGroup.SetActive(false);
			playGroup.SetActive(false);
			ticketGroup.SetActive(false);

			_ticketOfferAppearing = ticketGroup.GetComponent<UIAnimationAutoPlay>();
			leaderboard.Init(OnBestScoreReceived);

			// Moves the right panel halfway toward targetX. For example, with screen width 1000,
			// panel width 400 and x 0, targetX is 300 and x becomes 150.
			Vector3 p = rightPanel.transform.localPosition;
			float targetX = Utils.GetWidth() / 2 - rightPanel.width / 2;
			float xOffset = targetX - p.x;
			rightPanel.transform.localPosition = new Vector3(p.x + xOffset / 2.0f, p.y, p.z);

			SetSizeforTopStrips();
		}

		void Update()
		{
			// Remaining time uses TotalHours, so a wait of 1 day 3 hours displays as 27:00:00.
			if (_type == Type.WAIT_FOR_COOLDOWN && _countDownRarely.DoEvery(1))
			{
				var rules = Env.play.rules.GetEndlessModeRules();
				var remainingTime = rules.GetEndlessModeLockEndTime() - Env.serverTime.UtcNow;
				if (remainingTime >= TimeSpan.Zero)
				{
					buyUnlockText.nonLocalizedText = string.Format("{0:00}:{1:00}:{2:00}",
						(int) remainingTime.TotalHours, remainingTime.Minutes, remainingTime.Seconds);
				}
				else
				{
					// Switches to the play state in place, without a new Init. ShowPlayGroup then
					// recomputes the play-button lock for READY_TO_PLAY.
					_type = Type.READY_TO_PLAY;
					ShowPlayGroup();
				}
			}
		}

		/// <summary>
		/// The state has to be set here, before Init, because Init reads _type to choose which
		/// groups to show.
		/// </summary>
		public static CampaignScreenSidePanel Create(PVECampaignScreen parent, Type type)
		{
			var s = CampaignScreenSidePanel.Create(parent, PREFAB_PATH) as CampaignScreenSidePanelEndlessMode;
			s._type = type;
			return s;
		}

		/// <summary>
		/// The SetActive calls give a first layout, and the matching Show method then refines it;
		/// for example, ShowWaitGroup turns playGroup off and buyGroup on again. CHOOSE_TICKET
		/// matches no case. Every state except READY_TO_PLAY locks the play button.
		/// </summary>
		public override void Init(MissionRef mission, bool cheat)
		{
			base.Init(mission, cheat);

			_ticket = null;
			_missionStarted = false;
			_cheatMission = cheat;
			playGroup.SetActive(_type == Type.READY_TO_PLAY || _type == Type.WAIT_FOR_COOLDOWN);
			infoGroup.SetActive(true);
			buyGroup.SetActive(_type == Type.PURCHASE_SKIN || _type == Type.EQUIP_SKIN);
			_ticketOfferAppearing.Reset();
			ticketGroup.SetActive(false);
			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(_type != Type.READY_TO_PLAY);

			switch (_type)
			{
				case Type.EQUIP_SKIN:
				case Type.PURCHASE_SKIN:
					ShowBuyAndEquipGroup();
					break;

				case Type.WAIT_FOR_COOLDOWN:
					ShowWaitGroup();
					break;

				case Type.READY_TO_PLAY:
					ShowPlayGroup();
					break;
			}

			CreateEarlyUnlockIcon(GetUnlockIconPrefabPath());
			SetCommonInfo();
		}

		/// <summary>
		/// This works in two steps. In READY_TO_PLAY a press only switches to CHOOSE_TICKET and
		/// shows the tickets; the next press, such as the one from ConfirmTicket, starts the
		/// mission. _missionStarted blocks a second start until the next Init.
		/// </summary>
		public override void OnPlayButton()
		{
			if (_missionStarted) return;

			if (_type == Type.READY_TO_PLAY)
			{
				OfferTicket();
			}
			else
			{
				_missionStarted = true;
				ScreensManager.StartFrom<PVECampaignScreen>();
				PVECampaignScreen.LastTimeSidePanelWasShown = false;
				PrototypeGame.Mission = MissionDescriptor.CreatePVE(_mission);
				PrototypeGame.Mission.ticket = _ticket;
				PrototypeGame.Start();
			}
		}

		/// <summary>
		/// Fast-forward skips both the balance check and the confirm dialog. Otherwise a short
		/// balance shows the insufficiency notice, and a nonzero price may wait for an OK in the
		/// dialog before ConfirmTicket runs.
		/// </summary>
		void OnTicketBought(TicketRef ticket)
		{
			var isEndlessFastFwd = Env.play.rules.IsEndlessFastForward();
			var currency = Env.play.rules.GetCurrencyRules().GetEndlessModeTicketCurrency();
			var hasCurr = Env.play.rules.HasEnoughCurrency(currency, ticket.price);
			if (!isEndlessFastFwd && !hasCurr)
			{
				Env.play.ShowInsufficiencyOf(currency);
				return;
			}

			if (!isEndlessFastFwd && ticket.price > 0 && Env.play.NeedHcConfirmDialog(currency))
			{
				StandardDialog.CreateOKCancel(
						Strings.GetString("LID_HC_CONFIRM_TITLE"),
						Strings.GetString("LID_HC_CONFIRM_TEXT"),
						() => ConfirmTicket(ticket)
				);
			}
			else
			{
				ConfirmTicket(ticket);
			}
		}

		void ConfirmTicket(TicketRef ticket)
		{
			_ticket = ticket;
			OnPlayButton();
		}

		public void OnRecruitButtonClicked()
		{
			EndlessModeBankDialog.Create();
		}

		/// <summary>
		/// Equips the first skin from the unlock list that the inventory holds. If the player owns
		/// none of them, nothing happens.
		/// </summary>
		public void OnEquipButtonClicked()
		{
			var rules = Env.play.rules;
			var playerRules = rules.GetEndlessModeRules();
			foreach (var skin in playerRules.consts.unlockSkins)
			{
				if (rules.gameState.Inventory.HasBodySkin(skin))
				{
					Env.play.EquipItem(skin);
					break;
				}
			}
		}

		/// <summary>
		/// The entry argument is ignored and the label always shows the stored endlessModeHiScore,
		/// which is why SetCommonInfo can pass null.
		/// </summary>
		public void OnBestScoreReceived(RankedLeaderboardEntry entry)
		{
			hiScoreLabel.nonLocalizedText = Strings.GetStringFormat("LID_YOUR_BEST_SCORE",
						UIUtil.ToShortString(Env.play.rules.gameState.endlessModeHiScore));
		}

		/// <summary>
		/// The balance is checked before any dialog. The price shown in ShowWaitGroup and the cost
		/// spent in ResetCooldown both come from getEndlessModeTimeUnlock.
		/// </summary>
		public void OnResetCooldownClicked()
		{
			var currency = Env.play.rules.GetCurrencyRules().GetEndlessModeResetCurrency();
			var cost = Env.play.rules.consts.getEndlessModeTimeUnlock;
			if (Env.play.rules.HasEnoughCurrency(currency, cost))
			{
				if (cost > 0 && Env.play.NeedHcConfirmDialog(currency))
				{
					StandardDialog.CreateOKCancel(
							Strings.GetString("LID_HC_CONFIRM_TITLE"),
							Strings.GetString("LID_HC_CONFIRM_TEXT"),
							ResetCooldown);
				}
				else
				{
					ResetCooldown();
				}
			}
			else
			{
				Env.play.ShowInsufficiencyOf(currency);
			}
		}

		public override Vector2 GetSize()
		{
			return Vector2.zero;
		}

		/// <summary>
		/// InitTickets builds the plates only once. Each offer then re-inits them with the
		/// per-floor hi scores before the appear animation plays.
		/// </summary>
		private void OfferTicket()
		{
			_type = Type.CHOOSE_TICKET;
			ticketGroup.SetActive(true);
			InitTickets();

			for (int i = 0; i < _tickets.Count; ++i)
			{
				_tickets[i].Init(Env.play.rules.gameState.endlessModeHiScorePerFloor);
			}

			_ticketOfferAppearing.Play();
		}

		/// <summary>
		/// Stretches the side strips from their parent's x out to the screen edges. With screen
		/// width 1000 and parent x -100, a left strip gets width 400 and a right strip gets 600.
		/// </summary>
		private void SetSizeforTopStrips()
		{
			var width = Utils.GetWidth();
			foreach (var s in leftStrips)
			{
				s.width = (int)s.transform.parent.localPosition.x + width / 2;
			}
			foreach (var s in rightStrips)
			{
				s.width = width / 2 - (int)s.transform.parent.localPosition.x;
			}
		}

		private void SetTopStripsAndTitleColor(Color stripColor, Color titleColor)
		{
			foreach (var s in topStrips)
			{
				s.color = stripColor;
			}
			missionTitle.GetComponent<UILabel>().color = titleColor;
		}

		private void SetCommonInfo()
		{
			// Subtracting the parent's x places the title at the right panel's x.
			OnBestScoreReceived(null);
			missionTitle.nonLocalizedText = Strings.GetString(_mission.lid_name);
			var cur = missionTitle.transform.localPosition;
			missionTitle.transform.localPosition = new Vector3(rightPanel.transform.localPosition.x - missionTitle.transform.parent.localPosition.x, cur.y, cur.z);

			missionDescription.nonLocalizedText = Strings.GetString(_mission.lid_description_full);
			rewards.Init(Env.play.rules.GetEndlessModeRules().GetModeRef().rewards, Env.play.rules.GetEndlessModeRules().GetModeRef().chaseItems.rewards);
		}

		/// <summary>
		/// A modal wait blocks the UI and the net auto resolver stays disabled until the server
		/// callback. The local cooldown reset and the analytics sink happen only inside that
		/// callback.
		/// </summary>
		private void ResetCooldown()
		{
			var currency = Env.play.rules.GetCurrencyRules().GetEndlessModeResetCurrency();
			var cost = Env.play.rules.consts.getEndlessModeTimeUnlock;
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.cgs.SendCmd_resetEndlessCooldown(new ResetEndlessCooldownCmdParams(), delegate(DefaultResponse response) 
			{
				DialogWait.HideModal();
				Env.netflow.EnableAutoResolver();
				Env.play.rules.GetEndlessModeRules().ResetCooldown(cost);
				Env.gameAnalytics.ECO__CURRENCY_SINK_TO_RESTORE_ENDLESS_MODE(cost, currency);
			});
		}

		/// <summary>
		/// Passes itself to the download manager as a callback, so it may run again and re-read the
		/// skin pack status to decide whether Equip is shown.
		/// </summary>
		private void ShowBuyAndEquipGroup()
		{
			SetTopStripsAndTitleColor(lockedColor, lockedTextColor);
			earlyUnlockDownloadManager.gameObject.SetActive(_type == Type.EQUIP_SKIN);
			unlockButton.SetActive(false);
			buyUnlockText.nonLocalizedText = Strings.GetString("LID_GO_TO_EARLY_UNLOCK");
			
			switch (_type)
			{
				case Type.EQUIP_SKIN:
					var s = GetUnlockSkinRef();
					earlyUnlockDownloadManager.Init(ShowBuyAndEquipGroup, new[] { s.pack_id });
					var unlocked = earlyUnlockDownloadManager.GetStatus() == AssetBundlePack.Status.UpToDate;
					equipButton.SetActive(unlocked);
					recruitButton.SetActive(false);
					break;

				case Type.PURCHASE_SKIN:
					equipButton.SetActive(false);
					recruitButton.SetActive(true);
					break;
			}
		}

		private void CreateEarlyUnlockIcon(string path)
		{
			if (string.Equals(_oldEarlyUnlockIconPath, path))
			{
				return;
			}
			_oldEarlyUnlockIconPath = path;

			if (buyGroupIconParent.childCount > 0)
			{
				buyGroupIconParent.DestroyChildren();
			}

			if (!string.IsNullOrEmpty(path))
			{
				var icon = Utils.LoadAndInstantiate(path);
				Utils.PlaceUnderAndApplyLayer(icon, buyGroupIconParent);
			}
		}

		/// <summary>
		/// In the cooldown state the unlock button with its price replaces the play group, and
		/// Update fills buyUnlockText with the countdown.
		/// </summary>
		private void ShowWaitGroup()
		{
			earlyUnlockDownloadManager.gameObject.SetActive(false);
			buyGroup.SetActive(true);
			playGroup.SetActive(false);

			SetTopStripsAndTitleColor(lockedColor, lockedTextColor);

			unlockButton.SetActive(true);
			equipButton.SetActive(false);
			recruitButton.SetActive(false);
			unlockPrice.nonLocalizedText = Env.play.rules.consts.getEndlessModeTimeUnlock.ToString();
		}

		/// <summary>
		/// The mission's packs must be UpToDate before play unlocks. With no pack ids the asset
		/// counts as ready. It passes itself as the download callback so the lock can be
		/// re-evaluated.
		/// </summary>
		private void ShowPlayGroup()
		{
			SetTopStripsAndTitleColor(accessedColor, accessedTextColor);

			buyGroup.SetActive(false);
			playGroup.SetActive(true);

			var unlockedAsset = true;
			if (_mission.pack_id != null && _mission.pack_id.Count > 0)
			{
				downloadManager.Init(ShowPlayGroup, _mission.pack_id);
				unlockedAsset = downloadManager.GetStatus() == AssetBundlePack.Status.UpToDate;
			}

			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(!unlockedAsset || (_type != Type.READY_TO_PLAY));
		}

		/// <summary>
		/// Returns the skin for the first comma-separated entry of the reference string, or null
		/// when the key is missing or empty.
		/// </summary>
		private PlayerBodySkinRef GetUnlockSkinRef()
		{
			var earlyUnlockRefStr = Env.play.rules.reference.GetStringOrDefault("endless_mode_early_unlock_skin", null);
			if (string.IsNullOrEmpty(earlyUnlockRefStr))
				return null;

			var splits = earlyUnlockRefStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			return Env.play.rules.reference.Find<PlayerBodySkinRef>(splits[0]);
		}

		private string GetUnlockIconPrefabPath()
		{
			var iconPath = Env.play.rules.reference.GetStringOrDefault("endless_mode_early_unlock_icon", string.Empty);
			return string.IsNullOrEmpty(iconPath) ? string.Empty : iconPath;
		}

		/// <summary>
		/// The first call creates the plates. Later calls only refresh the buy buttons on the
		/// existing plates.
		/// </summary>
		private void InitTickets()
		{
			if (_ticketsInitialized)
			{
				for (int i = 0; i < _tickets.Count; ++i)
				{
					_tickets[i].RefreshBuyButton();
				}
				return;
			}

			var grid = ticketsGrid.transform;
			var tickets = Env.play.rules.GetEndlessModeRules().GetModeRef().tickets;

			// Creates at most three plates. The index i also selects the plate type, so the order
			// of tickets in the mode data decides which type each ticket gets.
			for (int i = 0; i < Mathf.Min(3, tickets.Count); ++i)
			{
				var ticket = tickets[i];
				var plate = BuyTicketPlate.Create(ticket, (BuyTicketPlate.Type)i, OnTicketBought);
				
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, grid);
				_tickets.Add(plate);
			}

			ticketsGrid.Reposition();
			_ticketsInitialized = true;
		}
	}
}
