using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MDUTutorialStartCondition : ITutorialStartCondition
    {
        bool _succeed = false;
        public bool Succeed { 
            get 
            {
                return _succeed; 
            } 
            private set
            {
                _succeed = value;
            }
        }

        /// <summary>
        /// This is polled, and the result reflects only the checks as they stood on the latest
        /// call.
        /// </summary>
        public void Update()
        {
            Succeed = CanStart();
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// The checks run in order, so ScreensManager.Instance is accessed only after Exists() has
        /// confirmed it.
        /// </summary>
        bool CanStart()
        {
            // Has been completed
            if (Env.play.IsMDUTutorialCompleted()) return false;

            // Require the EliteMode tutorial to be completed.
            if (!Env.play.IsEliteModeTutorialCompleted()) return false;

            // Screen manager missing? that should not happen!
            if (!ScreensManager.Exists()) return false;
            
            // Cannot control the flow
            if (!ScreensManager.Instance.IsSwitchEnabled) return false;

            // Something is showed
            if (Singleton.Instance.AreAnyDialogs()) return false;

            // On campaign screen, it should be with all elements animated
            if (OnCampaignScreenAndItAnimates()) return false;

            // Chat panel is shown.
            if (Env.chat.IsPanelOpened()) return false;

            // No owned robots!
            if (!Env.play.rules.GetRobotRules().GetOwnedRobots().Any()) return false;
            
            return true;
        }

        bool OnCampaignScreenAndItAnimates()
        {
            var campaignScreen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
            return campaignScreen != null && campaignScreen.IsReorganizing;
        }
    }
}
