/*
 * Steps of the tutorial that introduces robots (MDUs). The player is led from the landing screen
 * through the base categories, robot slots and store screens, shown a stats help dialog, and
 * routed back. Most steps disable all input, reenable only the control the arrow points at, and
 * restore input once the awaited screen opens. Each step's OnStart expects the screen the previous
 * step waited for to be current. A player who already has equipped robots is set to the Skip state
 * by the first step.
 */
using System;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Services;

namespace Zenmetor.ContractKiller3
{
	public class MDUTStep000_Init : MDUTutorialStep
	{
		public MDUTStep000_Init(MDUTutorialState requiredState)
			: base(requiredState)
		{
		}

		protected override void OnStart()
		{
			base.OnStart();
			var alreadyHasRobots = Env.play.rules.GetRobotRules().GetEquippedRobots().Any();
			if (alreadyHasRobots)
			{
				Env.play.SetMDUTutorialState(MDUTutorialState.Skip, string.Empty, string.Empty, true);
			}
		}
	}

	public class MDUTStep010_ShowIntro : MDUTutorialStep_BaseScreen<LandingScreen>
	{
		public MDUTStep010_ShowIntro(MDUTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnScreenStarted()
		{
			var robots = Env.play.rules.GetRobotRules().GetOwnedRobots();
			var robotRef = Env.play.reference.Get<RobotRef>(robots.First());
			// With one owned robot, the message names that robot through its lid. With two or
			// more, it uses the LID_SINGLE_MDU text instead.
			hud.Message.Show(Strings.GetStringFormat("LID_MDUT_INTRO", robots.Count() <= 1 ? Strings.GetString(robotRef.lid) : Strings.GetString("LID_SINGLE_MDU")));
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_STARTED);
		}
	}

	public class MDUTStep020_BaseCategoriesScreen : MDUTutorialStep_WaitForScreen<BaseCategoriesScreen>
	{
		public MDUTStep020_BaseCategoriesScreen(MDUTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnStart()
		{
			base.OnStart();
			hud.Arrow.PointAt(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Base), UIWidget.Pivot.Center);
			// Input is disabled after the arrow is placed on the Base button, and that button
			// stays focused until BaseCategoriesScreen opens.
			DisableAll();
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, true);
		}

		protected override void OnScreenOpened()
		{
			base.OnScreenOpened();
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, false);
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_BASE);
			EnableAll();
		}
	}

	public class MDUTStep030_RobotSlotsScreen : MDUTutorialStep_WaitForScreen<RobotSlotsScreen>
	{
		private UIPanel _mduButtonPanel;

		public MDUTStep030_RobotSlotsScreen(MDUTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnStart()
		{
			base.OnStart();
			// Assumes the previous step left BaseCategoriesScreen current; the as-cast gives null
			// for any other screen.
			var categories = (ScreensManager.Instance.GetCurrentScreen() as BaseCategoriesScreen);
			var robotsPlate = categories.RobotsPlate;
			_mduButtonPanel = robotsPlate.GetComponent<UIPanel>();
			Zenmetor.UIAnimation.UIAnimationPresets.StartTutorialBlinking(_mduButtonPanel);
			hud.Arrow.PointAt(categories.RobotsPlate.Icon, UIWidget.Pivot.TopLeft);

			hud.Message.ShowLocalized("LID_MDUT_DESCRIBE_ROBOT_SLOTS_SCREEN");

			// Everything is disabled first, then only the colliders under the robots plate are
			// turned back on, so the plate is the one tappable control.
			DisableAll();
			foreach (var collider in robotsPlate.GetComponentsInChildren<UnityEngine.Collider>())
			{
				collider.enabled = true;
			}
		}

		protected override void OnScreenOpened()
		{
			base.OnScreenOpened();
			EnableAll();
			// The null check covers a plate that had no UIPanel component.
			if (_mduButtonPanel != null)
			{
				Zenmetor.UIAnimation.UIAnimationPresets.StopTutorialBlinking(_mduButtonPanel, false);
			}
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_MDU);
		}
	}

	public class MDUTStep040_Warehouse : MDUTutorialStep_WaitForScreen<StoreScreen>
	{
		private UnityEngine.GameObject storeButton;

		public MDUTStep040_Warehouse(MDUTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnStart()
		{
			base.OnStart();
			DisableAll();
			var robotSlotsScreen = ScreensManager.Instance.GetCurrentScreen() as RobotSlotsScreen;
			// The store button is found by its child name on the robot slots screen.
			storeButton = robotSlotsScreen.transform.FindChild("StoreButton").gameObject;

			foreach (var collider in storeButton.GetComponentsInChildren<UnityEngine.Collider>())
			{
				collider.enabled = true;
			}

			var uiWidget = storeButton.GetComponent<UIWidget>();
			hud.Arrow.PointAt(uiWidget, UIWidget.Pivot.BottomLeft);
			// The message is shifted while the arrow points at the store button and unshifted when
			// the store opens.
			hud.Message.SetShift(true); 
			hud.Message.ShowLocalized("LID_MDUT_DESCRIBE_DEFENDERS");
		}

		protected override void OnScreenOpened()
		{
			base.OnScreenOpened();
			hud.Message.SetShift(false);
			hud.Message.Hide();
			hud.Arrow.Hide();
			EnableAll();
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_WAREHOUSE);
		}
	}

	public class MDUTStep050_DescribeStats : MDUTutorialStep
	{
		private bool _dialogClosed;

		public MDUTStep050_DescribeStats(MDUTutorialState requiredState)
			: base(requiredState)
		{
		}

		protected override bool IsComplete()
		{
			return _dialogClosed;
		}

		protected override void OnStart()
		{
			base.OnStart();
			DisableAll();
			// The dialog contents path comes from the mdutStatsDialogPath reference key.
			// Completion waits for the dialog's one-time button handler, which also reenables
			// input.
			var dialog = HelpDialog.Create(RefUtils.GetString(Env.play.reference, "mdutStatsDialogPath"), "LID_MDU_TUTORIAL_STATS_DIALOG_TITLE");
			dialog.SetOneTimeButtonHandler(HandleDialogClosed);
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_STATS);
		}

		private void HandleDialogClosed()
		{
			_dialogClosed = true;
			EnableAll();
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_STATS_CONT);
		}
	}

	public class MDUTStep060_BackToSlots : MDUTutorialStep_RouteBack
	{
		public MDUTStep060_BackToSlots(MDUTutorialState requiredState)
			: base(requiredState)
		{
		}

		protected override void OnStart()
		{
			base.OnStart();
			hud.Message.ShowLocalized("LID_MDUT_LETS_EQUIP_ROBOT");
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			// The message shown at start is hidden once the route back finishes.
			hud.Message.Hide();
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_BACK_MDU);
		}
	}
}
