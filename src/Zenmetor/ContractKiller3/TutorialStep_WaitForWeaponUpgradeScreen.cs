/*
 * Tutorial step that waits until the player opens the upgrades screen for the tutorial assault
 * weapon. OnStart clears the flag, subscribes to screen-open events and to briefing side-panel
 * show and hide messages, disables the back button, and runs UpdateScreen on the campaign screen
 * found in the scene. Every opened screen then goes through UpdateScreen. It hides the HUD message
 * when a campaign screen has no side panel, and sets the completion flag when an upgrades screen
 * targets the assault weapon. Showing the side panel highlights its upgrade button, and OnCleanup
 * removes all three subscriptions.
 */
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForWeaponUpgradeScreen : TutorialStep, Message.ISubscriber, MessageBriefingSidePanelHided.ISubscriber, MessageBriefingSidePanelShowed.ISubscriber
	{
		private const string UPGRADE_BUTTON_OBJECT_NAME = "Button";
		private const string UPGRADE_BUTTON_BACKGROUND_NAME = "Background";
		private bool _weaponUpgradeScreenOpened;

		public TutorialStep_WaitForWeaponUpgradeScreen()
		{
		}

		protected override void OnStart()
		{
			_weaponUpgradeScreenOpened = false;
			BaseScreen.OnScreenOpened += OnScreenOpened;
			GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
			GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);

			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

			// If no campaign screen exists, FindObjectOfType yields null; UpdateScreen then
			// matches neither screen type and does nothing.
			PVECampaignScreen screen = (PVECampaignScreen)UnityEngine.Object.FindObjectOfType(typeof(PVECampaignScreen));
			UpdateScreen(screen);
		}

		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_UPGRADE);
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
			GameMessenger.Get<MessageBriefingSidePanelHided>().Unsubscribe(this);
			GameMessenger.Get<MessageBriefingSidePanelShowed>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _weaponUpgradeScreenOpened;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			UpdateScreen(screen);
		}

		public void OnBriefingSidePanelHided()
		{
			ShowMessage(null, false);
		}

		public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
		{
			FocusOnUpgradeButton(panel);
		}

		private void ShowMessage(string message, bool shift)
		{
			// The change is deferred to the next frame, and hud is read when the call runs rather
			// than when it is queued.
			DelayedCall.ExecuteOnNextFrame(() => {
				// A non-null message is shown with the given shift. A null message hides the HUD
				// message, but only if its object is currently active.
				if (message != null)
				{
					hud.Message.SetShift(shift);
					hud.Message.ShowLocalized(message);
				}
				else if (hud.Message.gameObject.activeSelf)
				{
					hud.Message.Hide();
				}
			});
		}

		private void UpdateScreen(BaseScreen screen)
		{
			PVECampaignScreen campaignScreen = screen as PVECampaignScreen;
			// Unity's bool conversion is false for null, so a screen that is not a campaign screen
			// falls through to the upgrades check.
			if (campaignScreen)
			{
				LockNotRecommendedMissions(campaignScreen);

				if (campaignScreen.HasSidePanel == false)
				{
					OnBriefingSidePanelHided();
				}
			}

			UpgradesScreen upgradesScreen = screen as UpgradesScreen;
			if (upgradesScreen)
			{
				// Only the upgrades screen for the assault weapon id from reference data completes
				// the step. Upgrade screens for other items leave the flag false.
				if (upgradesScreen.GetUpgradeableItemId() == PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference))
				{
					_weaponUpgradeScreenOpened = true;
				}
			}
		}

		private void LockNotRecommendedMissions(PVECampaignScreen screen)
		{
		}

		private void LockIfNotRecommended(TreeNodePlate treeNodePlate)
		{
			MissionNodePlate plate = treeNodePlate as MissionNodePlate;
			if (plate.RecommendedLabel.activeSelf == false)
			{
				plate.SetState(TreeNodePlateState.LOCKED);
			}
		}

		private void FocusOnUpgradeButton(CampaignScreenSidePanel panel)
		{
			// Expects the side panel to contain a child named Button, which in turn has a
			// Background child holding a UIWidget.
			Transform upgradeButton = Utils.FindChildTransform(panel.transform, UPGRADE_BUTTON_OBJECT_NAME);
			UIWidget background = Utils.FindChildTransform(upgradeButton, UPGRADE_BUTTON_BACKGROUND_NAME).GetComponent<UIWidget>();

			Zenmetor.UIAnimation.UIAnimationPresets.StartTutorialBlinking(background);

			hud.Arrow.PointAt(background, UIWidget.Pivot.TopLeft);
		}
	}
}
