/*
 * Makes sure the evolution weapon has every common upgrade, and is skipped if it already has them.
 * After a story dialog closes, a coroutine records each tier-1 upgrade as bought in order of
 * level. It sends an upgrade-bought message for each one, refreshes the upgrades screen and
 * completes the step.
 */
using System.Collections;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep70_GetAllOrdinaryUpgrades : EliteModeTutorialStep
	{
		private bool _haveAllUpgrades;
		
		
		public EMTStep70_GetAllOrdinaryUpgrades(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}
		
		
		public override bool ShouldBeSkipped()
		{
			// The weapon's current upgrades come from the inventory and are checked against the
			// reference data.
			UpgradesData upgradesData = Env.play.rules.gameState.Inventory.GetUpgrades(
				_consts.evolutionWeaponId.Get());
			return base.ShouldBeSkipped() || 
				InventoryUtils.DoesWeaponHaveAllCommonUpgrades(
					_consts.evolutionWeaponRef, upgradesData, Env.play.reference);
		}


		protected override void OnStart()
		{
			base.OnStart();
			StoryDialog dialog = StoryDialog.Create(
				_consts.upgradesRequiredDialogTitle, _consts.upgradesRequiredDialogText);
			dialog.SetOnCloseAction(HandleDialogClosed);
		}
		

		protected override bool IsComplete()
		{
			return _haveAllUpgrades;
		}


		private void HandleDialogClosed()
		{
			// The granting runs as a coroutine on Env.coroutineStarter, started only after the
			// dialog closes.
			Env.coroutineStarter.StartCoroutine(GrantAllUpgrades());
		}


		private IEnumerator GrantAllUpgrades()
		{
			UpgradesScreen screen = ScreensManager.Instance.GetCurrentScreen() as UpgradesScreen;
			var allWeaponUpgrades = InventoryUtils.GetAllWeaponUpgradesOfTier(
				_consts.evolutionWeaponRef, 1, true);
			
			// Upgrades must be bought and acquired in order of their level
			var commonUpgrades = allWeaponUpgrades.OrderBy(
					(WeaponUpgradeRef u) =>
					{ 
						return u.level;
					});
			
			// Each upgrade is recorded in the rules before its message is sent, so listeners see
			// the upgrade already owned.
			foreach (var upgrade in commonUpgrades)
			{
				Env.play.rules.AddBoughtWeaponUpgrade(_consts.evolutionWeaponId.Get(), upgrade);
				GameMessenger.Get<MessageWeaponUpgradeBought>().Send(_consts.evolutionWeaponRef, upgrade);
			}
			
			screen.Refresh();
			// The flag is set before the first yield, so all grants happen in the coroutine's
			// first step.
			_haveAllUpgrades = true;

			yield return null;
		}
	}
}
