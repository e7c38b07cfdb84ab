/*
 * Passively waits for a screen of type T. It listens for screens opening and also checks the
 * current screen right away. _opened follows the most recently opened screen, so opening a
 * different screen sets it back to false and IsComplete returns false again.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    // Base step that waits for a screen of the given type to be opened
    public class MDUTutorialStep_WaitForScreen<T> : MDUTutorialStep where T : BaseScreen
    {
        protected bool _opened = false;
        protected T _screen;
        
        public MDUTutorialStep_WaitForScreen(MDUTutorialState requiredState) : base(requiredState){} 
        
        protected override void OnStart()
        {
            base.OnStart();
            BaseScreen.OnScreenOpened += UpdateScreen;
            if (ScreensManager.Exists()) UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
        }
        
        protected override void OnCleanup()
        {
            base.OnCleanup();
            BaseScreen.OnScreenOpened -= UpdateScreen;
        }
        
        public void UpdateScreen (BaseScreen screen) 
        {
            if (screen is T) 
            {
                _screen = (T)screen;
                _opened = true;
                // Runs again each time a T screen opens while this step is active.
                OnScreenOpened();
            }
            else 
            {
                _opened = false;
            }
        }

        protected virtual void OnScreenOpened () { }
        protected override bool IsComplete() 
        {
            return _opened;
        }
    }
}
