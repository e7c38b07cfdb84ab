/*
 * Waits for mission 04 to finish with all HUD elements shown except consumables, and logs the T4
 * finish analytics step when the result dialog closes.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class TutorialStep_WaitForMission04Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();
            ShowAll();
            HideConsumables();
        }

		protected override void OnGameplayFinished()
		{
		}
		
		protected override void OnResultDialogClosed()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_FINISH);
		}
    }
}
