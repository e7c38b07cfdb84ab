/*
 * Completes when a StoreCategoriesScreen becomes current. While it waits, an arrow and a message
 * point at the bottom board's store button, colliders are disabled through DisableAll, and the
 * store button is given focus.
 */
namespace Zenmetor.ContractKiller3
{
    // Step 9: Go to the store
    public class MDUTStep090_Store : MDUTutorialStep_WaitForScreen<StoreCategoriesScreen>
    {
        public MDUTStep090_Store(Model.MDUTutorialState requiredState) : base(requiredState) {}

        protected override void OnStart()
        {
            base.OnStart();
            
            hud.Arrow.PointAt(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Store), UIWidget.Pivot.TopRight);
            hud.Message.ShowLocalized("LID_MDUT_GET_MORE_MDU_BY_OPENING_MB");
            
            DisableAll();
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Store, true);
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            
            // OnFinish undoes the OnStart setup: it clears focus, restores the saved colliders and
            // hides the HUD.
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Store, false);
            
            EnableAll();
            
            hud.Message.Hide();
            hud.Arrow.Hide();
            
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_STORE );
        }
    }
}
