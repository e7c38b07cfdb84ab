/*
 * Walks the player through evolving the weapon to its next tier on the upgrades screen. OnPrepare
 * locks colliders and credits the player with exactly the tier-up's store price. OnStart takes
 * over the tier plate's button, points at it and enables only its colliders. A press records the
 * tier upgrade, takes the same price back and runs the screen's tier-change coroutine. The step
 * completes once the screen stops reorganizing and animating, and OnFinish clears the HUD and
 * restores colliders.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep80_ProcessEvolution : EliteModeTutorialStep
	{
		private bool _buttonPressed;
		private UpgradesScreen _screen;

		/// <summary>
		/// Snapshot from OnPrepare; it is replaced during OnButtonPressed and restored in OnFinish.
		/// </summary>
		private object _savedColliders;


		public EMTStep80_ProcessEvolution(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		protected override void OnPrepare()
		{
			base.OnPrepare();

			_savedColliders = TutorialColliders.Disable();
			
			// Grant player currency to be able to upgrade
			var tierUpRef = InventoryUtils.GetWeaponTierUpgradeRef(_consts.evolutionWeaponRef, 1);
			var storeItem = Env.play.GetStoreItemFor(tierUpRef);
			CurrencyRules currencyRules = Env.play.rules.GetCurrencyRules();
			string currencyName = storeItem.mainPriceCurrency;
			long price = storeItem.mainPrice;
			// The credit equals the tier-up price in its own currency. With a price of 500, the
			// balance rises by 500 here and falls by 500 on the press.
			currencyRules.AddCurrency(currencyName, price);
			GameMessenger.Get<CurrencyAmountChangedMessage>().Send(
				currencyName, currencyRules.GetCurrencyAmount(currencyName));
		}


		protected override void OnStart()
		{
			base.OnStart();

			_screen = ScreensManager.Instance.GetCurrentScreen() as UpgradesScreen;
			ITierUpgradePlate upgradePlate = _screen.currentUpgradesView.TierUpgradePlate;
			ITutorialButton button = upgradePlate as ITutorialButton;
			// The plate's normal handler is replaced, so the press runs OnButtonPressed instead of
			// a store purchase.
			button.OverrideButtonHandler(OnButtonPressed);
			UIWidget focus = button.GetFocusWidget();
			
			hud.Message.ShowLocalized("LID_EVOLUTION_TUTORIAL_EVOLUTION_AVAILABLE");
			hud.Arrow.PointAt(focus, UIWidget.Pivot.Top);

			// After the OnPrepare lock, only the plate's colliders are enabled again.
			foreach (var c in upgradePlate.GetComponentsInChildren<Collider>())
				c.enabled = true;
		}


		protected override void OnFinish()
		{
			base.OnFinish();
			hud.Message.Hide();
			hud.Arrow.Hide();
			TutorialColliders.Restore(_savedColliders);
		}


		protected override bool IsComplete()
		{
			// Waits for the tier-change animation and reorganizing to end, so the next step does
			// not start mid-transition.
			return 
				_buttonPressed && 
				_screen != null &&
				!_screen.IsReorganizing &&
				!_screen.IsAnimating;
		}


		private void OnButtonPressed()
		{
			// Imitating vanilla upgrade of a tier
			var tierUpRef = InventoryUtils.GetWeaponTierUpgradeRef(_consts.evolutionWeaponRef, 1);
			// The upgrade is recorded before the currency is consumed and the screen changes tier.
			Env.play.rules.AddBoughtWeaponUpgrade(_consts.evolutionWeaponId.Get(), tierUpRef);
			GameMessenger.Get<MessageWeaponUpgradeBought>().Send(_consts.evolutionWeaponRef, tierUpRef);
			var storeItem = Env.play.GetStoreItemFor(tierUpRef);
			CurrencyRules currencyRules = Env.play.rules.GetCurrencyRules();
			string currencyName = storeItem.mainPriceCurrency;
			long price = storeItem.mainPrice;
			// Consumes the same store price that OnPrepare added.
			currencyRules.ConsumeCurrency(currencyName, price);
			GameMessenger.Get<CurrencyAmountChangedMessage>().Send(
				currencyName, currencyRules.GetCurrencyAmount(currencyName));

			UpgradesScreen currentScreen = ScreensManager.Instance.GetCurrentScreen() as UpgradesScreen;
			// Auto-select is turned off only around the tier-change call and switched back on
			// right after.
			currentScreen.ForceSkipAutoSelect = true;
			// Colliders are restored while the tier-change coroutine starts, then a new lock is
			// taken whose snapshot OnFinish restores.
			TutorialColliders.Restore(_savedColliders);
			currentScreen.RunTierChangeCoroutine(false);
			_savedColliders = TutorialColliders.Disable();
			currentScreen.ForceSkipAutoSelect = false;
			
			_buttonPressed = true;
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_AR_FREE);
		}
	}
}
