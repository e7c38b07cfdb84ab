/*
 * Waits for the upgrades screen and opens it for the evolution weapon. It reports the matching
 * analytics step when the screen starts.
 */
using System;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep60_WaitForUpgradeScreen : EliteModeTutorialStep_BaseScreen<UpgradesScreen>
	{
		public EMTStep60_WaitForUpgradeScreen(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		protected override void OnScreenStarted()
		{
			base.OnScreenStarted();
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_AR_EVO);
		}


		protected override Action<UpgradesScreen> GetScreenInitializer()
		{
			// The weapon is looked up when the initializer is built, and the lambda uses that
			// descriptor when the screen is set up.
			var weaponDescriptor = Env.player.GetWeapon(_consts.evolutionWeaponId);
			
			return 
				(UpgradesScreen s) =>
				{
					s.Init(weaponDescriptor);
				};
		}
	}
}
