/*
 * Abstract base for menu screens, holding the hooks a screen manager calls on open and close and
 * defaults for caching, closing, naming and the bottom-board and back-button layout. Opening
 * activates an optional tutorial HUD and then raises the static OnScreenOpened event. Closing logs
 * a close_screen breadcrumb with the concrete type name and deactivates the HUD.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class BaseScreen : UIElement
    {
        public TutorialHUD TutorialHUD;

        /// <summary>
        /// Static, so one subscriber hears about every screen opened; it is raised at the end of
        /// OnOpened with the screen as argument.
        /// </summary>
        public static event Action<BaseScreen> OnScreenOpened;

        public abstract string TopPanelTitle { get; }
        public abstract BottomBoard.Category BottomBoardCategory { get; }

        public override bool IsCached()
        {
            return false;
        }

        public virtual void OnOpened() {
            Env.playhaven.NextPlayhavenOnGUI();
            if (TutorialHUD != null)
                TutorialHUD.Activate();

            if (OnScreenOpened != null)
                OnScreenOpened(this);
        }

        public virtual void OnClosed() {
            Env.crittercism.LeaveBreadcrumb(String.Format("close_screen:{0}", GetType().Name));
            if (TutorialHUD != null)
                TutorialHUD.Deactivate();
        }

        public virtual string GetScreenName() {
            // Removes the namespace prefix and every "Screen" occurrence, e.g.
            // Zenmetor.ContractKiller3.RobotSlotsScreen becomes RobotSlots.
            return GetType().ToString().Replace("Zenmetor.ContractKiller3.", string.Empty).Replace("Screen", string.Empty);
        }

        public virtual bool CanBeClosed(Action actionToClose) {
            return true;
        }

        public virtual Action Play {
            get { return null; }
        }

        public virtual bool HasBottomBoard
        {
            get
            {
                return true;
            }
        }

        public virtual bool HasBackButton
        {
            get
            {
                // Shown only without a bottom board or with category None; BaseCategoriesScreen
                // (board on, category Base) gets no back button.
                return !HasBottomBoard || BottomBoardCategory == BottomBoard.Category.None;
            }
        }
    }
}
