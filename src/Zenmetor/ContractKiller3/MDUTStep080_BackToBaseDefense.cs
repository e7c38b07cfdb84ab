/*
 * Waits for the player to press back out of the robot slots screen, using the route-back arrow and
 * back-action redirect from the base class. It shows a localized message while waiting and logs
 * analytics when done.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    // Step 8: Go back from the robot slots screen
    public class MDUTStep080_BackToBaseDefense : MDUTutorialStep_RouteBack
    {
        public MDUTStep080_BackToBaseDefense(MDUTutorialState requiredState) : base(requiredState) {}

        protected override void OnStart()
        {
            base.OnStart();
            hud.Message.ShowLocalized("LID_MDUT_GET_MORE_SLOTS");
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            hud.Message.Hide();
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_BACK_MDU2 );
        }
    }
}
