/*
 * Actively brings the player to a screen of type T instead of only waiting for it. If the menu
 * scene is loaded and T is already current, completion happens at once. Otherwise the step listens
 * for screens opening and either switches to T once switching is enabled, or sets T as the start
 * screen and loads the menu. Subclasses can hook OnScreenStarted and supply an initializer that
 * runs on the screen first.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
    // Any check for a screen to be opened
    public class MDUTutorialStep_BaseScreen<T> : MDUTutorialStep where T : BaseScreen
    {
        bool _screenOpened;
        protected T _screen;
        
        public MDUTutorialStep_BaseScreen(Model.MDUTutorialState requiredState) : base(requiredState) {}
            
        protected override void OnPrepare()
        {
            // Cleared on each prepare so a reused step does not report a previous opening.
            _screenOpened = false;
        }
        
        protected override void OnStart()
        {
            base.OnStart();
            // The already-open path never subscribes to OnScreenOpened; unsubscribing in OnCleanup
            // is harmless then.
            if (ScreenAlreadyOpened()) OnScreenOpened(ScreensManager.Instance.GetCurrentScreen());
            else LoadScreen();
        }
        
        protected override void OnFinish()
        {
            base.OnFinish();
        }

        protected override void OnCleanup()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }
        
        protected override bool IsComplete()
        {
            return _screenOpened;
        }

        // Allow setup up of the heavy screen before really showing it to the player.
        protected virtual Action<T> GetScreenInitializer(){ return null; }

        // Default behavior when a screen is opened
        void OnScreenOpened (BaseScreen screen)
        {
            if (!(screen is T)) return;
            _screenOpened = true;
            _screen = screen as T;
            OnScreenStarted();
        }

        protected virtual void OnScreenStarted(){}
        
        bool ScreenAlreadyOpened()
        {
            return Application.loadedLevelName.Equals(Env.props.SKU.Runtime.MENU_SceneName) && ScreensManager.Instance.GetCurrentScreen() is T;
        }
        
        void LoadScreen()
        {
            // Subscribe before requesting the switch so the opening event cannot be missed.
            BaseScreen.OnScreenOpened += OnScreenOpened;

            if (ScreensManager.Exists())
            {
                // Waits until the screens manager allows switching, then switches to T with the
                // optional initializer.
                ActionSequence showDeals = new ActionSequence(
                    new ActionTrigger(() => { return ScreensManager.Instance.IsSwitchEnabled; }),
                    new ActionCall(() => ScreensManager.Instance.SwitchTo<T>(GetScreenInitializer())));
                showDeals.Start();
            }
            else
            { 
                // No screens manager yet: T is registered as the first screen and then the menu
                // scene is loaded.
                ScreensManager.StartFrom<T>(GetScreenInitializer());
                LevelLoader.LoadMenu();
            }
        }
    }
}
