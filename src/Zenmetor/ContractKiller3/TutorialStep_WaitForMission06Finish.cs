/*
 * Waits for mission 06 to finish with all HUD elements shown except consumables. No analytics are
 * logged when the result dialog closes.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class TutorialStep_WaitForMission06Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();
            ShowAll();
            HideConsumables();
        }

		protected override void OnResultDialogClosed()
		{
		}
    }
}
