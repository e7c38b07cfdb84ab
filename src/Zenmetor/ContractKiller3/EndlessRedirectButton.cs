/*
 * Shows the time left until the endless-mode lock ends. It checks once on Start and then about
 * every second, and hides the timer once that time has passed.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
    public class EndlessRedirectButton : MonoBehaviour 
    {
        public LabelLocalization label;
        public GameObject timer;
        private DoRarely _updateRarely = new DoRarely();

        private void Start()
        {
            Process();
        }
        
        private void Update()
        {
            if (_updateRarely.DoEvery(1f))
                Process();
        }

        private void Process()
        {
            var timeLeft = Env.play.rules.GetEndlessModeRules().GetEndlessModeLockEndTime() - Env.serverTime.UtcNow;
            if (timeLeft >= TimeSpan.Zero)
            {
                if (!timer.activeSelf)
                {
                    timer.SetActive(true);
                }
                
                // Hours are total hours, so 1 day, 2 h, 3 min and 4 s reads 26:03:04.
                label.nonLocalizedText = string.Format (
                    "{0:00}:{1:00}:{2:00}",
                    (int)timeLeft.TotalHours,
                    timeLeft.Minutes,
                    timeLeft.Seconds);
            }
            else
            {
                // On expiry only the timer object is hidden; the label keeps its last text.
                if (timer.activeSelf)
                {
                    timer.SetActive(false);
                }
            }
        }
    }
}
