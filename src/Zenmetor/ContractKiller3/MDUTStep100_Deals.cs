/*
 * Makes the player open the store category configured under mdutMysteryBoxStoreCategory, which
 * defaults to "deals". The step completes once a StoreScreen is current. Opening it records
 * GaveRoboToken as the tutorial state.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    // Step 10: Point at bottom deals tab, don't do anything till we open said tab.
    public class MDUTStep100_Deals : MDUTutorialStep_WaitForScreen<StoreScreen>
    {
        public MDUTStep100_Deals(Model.MDUTutorialState requiredState) : base(requiredState) {}

        UIPanel _platePanel;

        protected override void OnStart()
        {
            base.OnStart();

            // Relies on the store categories screen being current when this step starts, which is
            // where step 090 finishes.
            StoreCategoriesScreen storeCatScreen = ScreensManager.Instance.GetCurrentScreen() as StoreCategoriesScreen;
            CategoryPlate plate = storeCatScreen.GetPlateForCategory(Env.play.reference.GetStringOrDefault("mdutMysteryBoxStoreCategory", "deals"));
            _platePanel = plate.GetComponent<UIPanel>();
            UIAnimation.UIAnimationPresets.StartTutorialBlinking(_platePanel);
            
            UIAnimation.UITextureCustom widget = plate.visual.Icon;
            hud.Arrow.PointAt(widget, UIWidget.Pivot.TopLeft);

            Action focusPlate = () =>
            {
                DisableAll();
                foreach (Collider obj in plate.GetComponentsInChildren<Collider>(false))
                    obj.enabled = true;
            };

            // Both the collider disabling and the re-enabling of the plate's colliders are
            // deferred to the end of the frame, so they run together after the rest of this
            // frame's work.
            DelayedCall.Execute(YieldWaiters.WaitForEndOfFrame, focusPlate);
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            
            EnableAll();
            hud.Arrow.Hide();
            UIAnimation.UIAnimationPresets.StopTutorialBlinking(_platePanel);
        }
        
        protected override void OnScreenOpened()
        {
            // Logged before base.OnScreenOpened, then the new state is saved so steps requiring
            // GaveRoboToken can resume from here.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_LIMITED );            
            base.OnScreenOpened();
            Env.play.SetMDUTutorialState(Model.MDUTutorialState.GaveRoboToken);
        }
    }
}
