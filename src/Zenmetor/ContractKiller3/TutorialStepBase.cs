/*
 * Provides the lifecycle of one tutorial step. Start runs OnStart and marks the step started;
 * after that, Update forwards to OnUpdate and Completed reports IsComplete, which defaults to
 * true. Before Start, Completed is false and Update does nothing. Prepare, Finish and Cleanup only
 * forward to their hooks.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStepBase
    {
        private ITutorialHUDProvider _hudProvider;

        protected bool _started;
        
        private string _localizedText;

        public TutorialStepBase() {}

        protected virtual void OnStart() {}
        protected virtual void OnFinish() {}
        protected virtual void OnCleanup() {}
        protected virtual bool IsComplete() { return true; }
        protected virtual void OnPrepare() {}
        protected virtual void OnUpdate() {}

        protected virtual string Text() { return null; }

        public void Prepare() { OnPrepare(); }
        public void Start() { OnStart(); _started = true; }
        public void Finish() { OnFinish(); }
        public void Cleanup() { OnCleanup(); }

        public bool Completed() { return _started && IsComplete(); }

        public void Update() { if (_started) { OnUpdate(); } }

        public void SetHUDProvider(ITutorialHUDProvider hudProvider) { _hudProvider = hudProvider; }
        
        /// <summary>
        /// When Text returns null, as the default does, the previously localized text is kept
        /// unchanged.
        /// </summary>
        public void Localize(ITutorialLocalizer localizer)
        {
            var text = Text();
            if (text != null)
            {
                _localizedText = localizer.Localize(text);
            }
        }

        public virtual bool ShouldBeSkipped() { return false; }
        public virtual bool CanShowDialogs() { return true; }

        protected void LockAll()
        {
            hud.Elements.SetAllLocked(true);
        }

        /// <summary>
        /// SetHUDProvider must be called first, since this property and LockAll read the HUD
        /// through that provider.
        /// </summary>
        protected TutorialHUD hud { get { return _hudProvider.hud; } }
        protected string LocalizedText { get { return _localizedText; } }
    }
}
