using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Strings = Zenmetor.Localization.Strings;

namespace Zenmetor.ContractKiller3
{
    // Simple step to wait for the user to do a back action and route it back to base defense
    public class MDUTutorialStep_RouteBack : MDUTutorialStep
    {
        Action _savedBackEvent;
        bool _backButtonPressed;
        
        public MDUTutorialStep_RouteBack(MDUTutorialState requiredState) : base(requiredState){}

        protected override bool IsComplete()
        {
            return _backButtonPressed;
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            // Save back event, avoid messing with the current screen event
            DisableAll();
            // The screen's own back action is captured before it is replaced and is called again
            // after the tutorial press, so normal navigation still happens.
            _savedBackEvent = ScreensManager.Instance.TopBoard.GetCurrentBackAction();
            
            // Need to enable back collider to point and impose the route back when we eventually return
            ScreensManager.Instance.TopBoard.BackButton.collider.enabled = true;
            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(true);
            ScreensManager.Instance.TopBoard.SetBackAction(OnBackButtonPressed);

            // Just an arrow, not a message.
            hud.Arrow.PointAt(ScreensManager.Instance.TopBoard.BackButton.GetComponent<UIWidget>(), UIWidget.Pivot.BottomRight);
        }

        void OnBackButtonPressed()
        {
            hud.Arrow.Hide();
            // Colliders are restored before the saved back action runs, so the next screen opens
            // with normal input.
            EnableAll();
            _backButtonPressed = true;
            if (_savedBackEvent != null) _savedBackEvent();
        }
    }
}
