/*
 * Hosts the clan screen's pages. On activation it enables all pages once, shows a spinner while
 * asking the server for clan status, and subscribes to clan-changed and war start/end messages. On
 * success it shows leader or member tab buttons by role and reselects the last tab or a default;
 * on failure it shows an error label and a retry button. _updateInProcess blocks overlapping
 * status requests and keeps page content unavailable until a callback clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ClansScreen : PageScreen, MessageClanChanged.ISubscriber, Message.ISubscriber, MessageClanWarEnded.ISubscriber, MessageClanWarStarted.ISubscriber
	{
		public GameObject ClanLeaderTabButtons;

		public TabButton DefaultClanLeaderTabButtons;

		public GameObject ClanMembersTabButtons;

		public TabButton DefaultOtherMembersTabButtons;

		public GameObject UpdateStatusCircle;

		public LabelLocalization ErrorLabel;

		public GameObject RetryButton;

		public LabelLocalization MotivationLabel;

		public TabButton tbSeason;

		public TabButton tbSeasonOther;

		public List<GameObject> warStartedObjects = new List<GameObject>();

		public List<GameObject> warNotStartedObjects = new List<GameObject>();

		private TabButton _lastSelectedTabButton;

		private bool _updateInProcess;

		private UIPanel _uiPanel;

		private bool _preloaded;

		public override string TopPanelTitle => "LID_CLAN_SCREEN_TITLE";

		public override BottomBoard.Category BottomBoardCategory => BottomBoard.Category.Clans;

		public override bool IsCached()
		{
			return true;
		}

		public override string GetScreenName()
		{
			return _pageName + "Clan";
		}

		protected override void Select(ScreenPage page)
		{
			base.Select(page);
			// Every page selection also triggers a clan war refresh.
			UpdateClanWarsIfNeed();
		}

		public override bool IsPageContentAvalaible(ScreenPage page)
		{
			// Page content stays unavailable while a status request is pending or the screen is
			// not activated.
			return !_updateInProcess && isActivated;
		}

		private void Awake()
		{
			_uiPanel = GetComponent<UIPanel>();
		}

		private void OnEnable()
		{
		}

		protected override void OnActivate()
		{
			// All pages are enabled only on the first activation of this instance.
			if (!_preloaded)
			{
				EnableAllPages();
				_preloaded = true;
			}
			base.OnActivate();
			UpdateStatus();
			Env.leaderboards.UpdateCurrentEvents();
			// These subscriptions are removed by the UnsubscribeFromAll call in OnDeactivate.
			GameMessenger.Get<MessageClanChanged>().Subscribe(this);
			GameMessenger.Get<MessageClanWarStarted>().Subscribe(this);
			GameMessenger.Get<MessageClanWarEnded>().Subscribe(this);
			Env.rewardEvents.TryToShowAlert();
			Env.rewardEvents.TryToShowRewards();
			StartCoroutine(OnActivateCoroutine());
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			DisableAllPages();
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnClanChanged()
		{
			if (!_updateInProcess)
			{
				// Makes no server call. It resets the UI and calls the success handler directly,
				// which clears the flag and rebuilds the tabs from local rules; it is ignored
				// while a request is pending.
				_updateInProcess = true;
				DisableAllPages();
				MotivationLabel.gameObject.SetActive(false);
				ClanLeaderTabButtons.SetActive(false);
				ClanMembersTabButtons.SetActive(false);
				UpdateStatusCircle.SetActive(true);
				ErrorLabel.gameObject.SetActive(false);
				RetryButton.SetActive(false);
				ResetSelection();
				SetEnableTabButtons(enable: false);
				OnUpdateStatusSuccess();
			}
		}

		public void UpdateStatus()
		{
			// The UI drops into its loading state even when a request is already pending; only the
			// server call is guarded.
			MotivationLabel.gameObject.SetActive(false);
			ClanLeaderTabButtons.SetActive(false);
			ClanMembersTabButtons.SetActive(false);
			UpdateStatusCircle.SetActive(true);
			ErrorLabel.gameObject.SetActive(false);
			RetryButton.SetActive(false);
			ResetSelection();
			SetEnableTabButtons(enable: false);
			if (!_updateInProcess)
			{
				_updateInProcess = true;
				// Whichever callback runs clears _updateInProcess again.
				Env.clan.UpdateStatus(OnUpdateStatusSuccess, OnUpdateStatusFail);
			}
		}

		public void OnClanWarStarted()
		{
			UpdateClanScreenWithCurrentStatus(selectDefault: false);
		}

		public void OnClanWarEnded()
		{
			UpdateClanScreenWithCurrentStatus(selectDefault: false);
		}

		private IEnumerator OnActivateCoroutine()
		{
			yield return YieldWaiters.WaitForEndOfFrame;
			UIUtil.ImmediatelyCreateDrawCalls(base.gameObject, false);
		}

		private void UpdateClanWarsIfNeed()
		{
			Env.clan.UpdateClanWar(null, false);
		}

		private void UpdateClanScreenWithCurrentStatus(bool selectDefault)
		{
			SetEnableTabButtons(Env.clan.rules.IsInClan());
			bool isLeader = Env.clan.rules.IsInClan() && Env.clan.rules.IsClanLeader();
			ClanLeaderTabButtons.SetActive(isLeader);
			ClanMembersTabButtons.SetActive(Env.clan.rules.IsInClan() && !Env.clan.rules.IsClanLeader());
			MotivationLabel.gameObject.SetActive(!Env.clan.rules.IsInClan());
			TabButton tabButton = _lastSelectedTabButton;
			// Falls back to the role's default tab when the player has no clan, a default is
			// requested, no tab is remembered, or the remembered tab is hidden. For example, after
			// a promotion the member tab group is off, so the leader default is chosen.
			if (!Env.clan.rules.IsInClan() || selectDefault || tabButton == null || !tabButton.gameObject.activeInHierarchy)
			{
				ResetSelection();
				tabButton = (isLeader ? DefaultClanLeaderTabButtons : DefaultOtherMembersTabButtons);
			}
			// fireOnClick is true, so the tab's click handler runs and its page opens.
			TabControl.SelectItem(tabButton, fireOnClick: true);
			UpdateClanWarScreenStatus();
		}

		private void UpdateClanWarScreenStatus()
		{
			// Each war-started object is active exactly when a war is in progress, and each
			// war-not-started object exactly when one is not.
			bool active = Env.clan.IsClanWarInProgress();
			for (int i = 0; i < warStartedObjects.Count; i++)
			{
				warStartedObjects[i].SetActive(active);
			}
			for (int j = 0; j < warNotStartedObjects.Count; j++)
			{
				warNotStartedObjects[j].SetActive(!active);
			}
		}

		private void OnUpdateStatusSuccess()
		{
			_updateInProcess = false;
			// If the screen was deactivated before the reply arrived, only the flag is cleared and
			// the UI stays untouched.
			if (isActivated)
			{
				UpdateStatusCircle.SetActive(false);
				ErrorLabel.gameObject.SetActive(false);
				RetryButton.SetActive(false);
				UpdateClanScreenWithCurrentStatus(selectDefault: false);
			}
		}

		private void OnUpdateStatusFail()
		{
			if (isActivated)
			{
				_updateInProcess = false;
				UpdateStatusCircle.SetActive(false);
				ErrorLabel.gameObject.SetActive(true);
				RetryButton.SetActive(true);
			}
			else
			{
				_updateInProcess = false;
			}
		}

		private void ResetSelection()
		{
			// Remembers the current tab before clearing the selection, so the next status update
			// can restore it.
			_lastSelectedTabButton = _currentTabButton;
			_activePage = null;
			TabControl.SelectItem(null, fireOnClick: true);
		}
	}
}
