/*
 * Shows a localized title and text in a modal dialog and pauses play while it is open. Init pushes
 * a zero time scale and sends the pause-started message. DestroyContent sends pause-finished and
 * pops the time scale, so each open is balanced when the content is destroyed. OnContinue runs the
 * close action and then destroys the dialog; Update calls it when the global continue flag is set.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class StoryDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/StoryDialog";
        public LabelLocalization Title;
        public LabelLocalization Text;
        Action _onClose;

        public static StoryDialog Create(StoryDialogRef dialogRef)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StoryDialog;
            dialog.Init(dialogRef);
            return dialog;
        }

        public static StoryDialog Create(string title, string text)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StoryDialog;
            dialog.Init(title, text);
            return dialog;
        }

        public void SetOnCloseAction(Action onClose)
        {
            _onClose = onClose;
        }

        /// <summary>
        /// Clears the global flag after handling it, so one continue request closes a single
        /// dialog, whichever Update sees it first.
        /// </summary>
        void Update()
        {
            if (Env.isContinue)
            {
                OnContinue();
                Env.isContinue = false;
            }
        }

        private void Init(StoryDialogRef dialogRef)
        {
            Init(dialogRef.lid_title, 
                dialogRef.lid_text);
        }

        private void Init(string title, string text)
        {
            base.Init();

            // Title and text are passed through Strings.GetString, so the Create(title,
            // text) overload expects lids.
            Title.nonLocalizedText = Strings.GetString(title);
            Text.nonLocalizedText = Strings.GetString(text);

            // Matched by PopTimeScale in DestroyContent.
            Env.playTime.PushTimeScale(0);
            
            GameMessenger.Get<MessagePauseStarted>().Send();
        }

        public void OnContinue()
        {
            // The close action runs before the dialog is destroyed and the pause ends.
            _onClose.InvokeEvent();

            Destroy();
        }

        public override void DestroyContent()
        {
            GameMessenger.Get<MessagePauseFinished>().Send();
            Env.playTime.PopTimeScale();

            _onClose = null;
            
            base.DestroyContent();
        }
    }
}
