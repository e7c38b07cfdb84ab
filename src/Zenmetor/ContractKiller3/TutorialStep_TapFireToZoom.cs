/*
 * Tutorial step that asks the player to tap Fire to zoom. It hides everything except the Fire
 * element, shows the scope text, focuses and points at Fire, and listens for view changes. The
 * step is complete while the most recent finished view change was to FirstPersonZooming.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class TutorialStep_TapFireToZoom : TutorialStep, Message.ISubscriber, MessageViewChangeFinished.ISubscriber
    {
        private Boolean _viewWasChanged;

        protected override String Text()
        {
            return "LID_TM_SCOPE";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.Fire);

            hud.Message.Show(LocalizedText);

            hud.Focus.FocusOn(TutorialElements.ItemType.Fire);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Fire), UIWidget.Pivot.TopLeft);

            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);

            // The flag is reset after subscribing. No view-change callback can run in between,
            // because subscribing and resetting happen in the same call.
            _viewWasChanged = false;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_COVER_OUT);
            
            hud.Focus.ClearFocus();
        }

        protected override void OnCleanup()
        {
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _viewWasChanged;
        }

        #region Message.ISubscriber implementation

        public void OnViewChangeFinished(ViewType viewType)
        {
            // The flag is overwritten, not latched. Zooming and then switching to another view
            // before IsComplete is read sets it back to false.
            _viewWasChanged = (viewType == ViewType.FirstPersonZooming);
        }
        #endregion
    }

}
