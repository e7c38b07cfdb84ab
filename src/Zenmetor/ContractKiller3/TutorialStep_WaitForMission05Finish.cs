/*
 * Waits for mission 05 to finish with all HUD elements except consumables, and logs the T5 finish
 * analytics step when the result dialog closes.
 */
using Zenmetor;

namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class TutorialStep_WaitForMission05Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();
            ShowAll();
            HideConsumables();
        }

		protected override void OnResultDialogClosed()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T5_FINISH);
		}
    }
}
