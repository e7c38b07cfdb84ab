/*
 * Tutorial step that makes the player buy the first weapon upgrade with soft currency. OnStart
 * disables colliders, shows and focuses only the SCBuy element, hides HCBuy, disables the back
 * button and routes the upgrades screen's buy button to OnSCBuy. OnSCBuy locks both buy elements,
 * advances the tutorial step, sends the upgrade-bought message for the tutorial weapon and
 * upgrade, and sets the flag that completes the step. OnFinish restores the colliders and clears
 * the focus.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForUpgradeBuy : TutorialStep
	{
		private bool _buyButtonPressed;
		private object _storedCollidersState;

		public TutorialStep_WaitForUpgradeBuy()
		{
		}

		protected override void OnStart()
		{
			hud.Elements.OnTutorialElementsUpdate();

			_storedCollidersState = TutorialColliders.Disable();
			ShowAndUnlock(TutorialElements.ItemType.SCBuy);
			hud.Focus.FocusOn(TutorialElements.ItemType.SCBuy);
			hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.SCBuy), UIWidget.Pivot.BottomLeft);
			hud.Elements.SetVisible(TutorialElements.ItemType.HCBuy, false);

			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

			_buyButtonPressed = false;
			OverwriteSCBuyHandler();
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);
			hud.Focus.ClearFocus();
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return _buyButtonPressed;
		}

		private void OnSCBuy()
		{
			UpgradesScreen screen = ScreensManager.Instance.GetCurrentScreen() as UpgradesScreen;

			hud.Elements.SetLocked(TutorialElements.ItemType.SCBuy, true);
			hud.Elements.SetLocked(TutorialElements.ItemType.HCBuy, true);
			hud.Arrow.Hide();

			// The rules' tutorial step is advanced to After_Mission_003_WithUpgrade before the
			// purchase message is sent.
			PlayRulesTutorial.SetStep(Env.play.rules, TutorialData.Step.After_Mission_003_WithUpgrade);

			PlayerWeaponRef assaultRef = PlayRulesTutorial.GetWeaponForUpgradeRef(Env.play.reference);
			WeaponUpgradeRef upgradeRef = PlayRulesTutorial.GetWeaponUpgradeRef(Env.play.reference);
			GameMessenger.Get<MessageWeaponUpgradeBought>().Send(assaultRef, upgradeRef);

			screen.UpdateSelectedPlate();

			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_BUY);

			_buyButtonPressed = true;
			screen.ResetSelection();
		}

		private void OverwriteSCBuyHandler()
		{
			UpgradesScreen upgradesScreen = Utils.FindObjectOfType<UpgradesScreen>();
			upgradesScreen.BuyButtonOverrideHandler = OnSCBuy;
		}
	}
}
