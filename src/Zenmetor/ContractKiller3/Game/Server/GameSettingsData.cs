/*
 * Serializable player settings where only the notification flag has behaviour: it mirrors its
 * value into ANM_Wrapper.Instance.Enable, and later changes that differ from the wrapper also log
 * an analytics event.
 */
using UnityEngine;
using System;



namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class GameSettingsData
    {
        public bool MusicEnabled;
        public bool SoundsEnabled;
        public int SensivityLevel;

        private bool _notification;
        /// <summary>
        /// False until NotificationsEnabled is first set, so the first assignment only initialises
        /// the wrapper and later ones count as changes.
        /// </summary>
        private bool _notificationInitialized;
        public bool BraggingEnabled;

        public bool NotificationsEnabled
        {
            get
            { 
                return _notification;
            }
            set
            {
                _notification = value;
                // Example: the factory's object initializer sets false first, which pushes false
                // to the wrapper with no analytics; a later set to true differs from the wrapper
                // and logs Notifications_Set_To.
                if(_notificationInitialized)
                {
                    if (ANM_Wrapper.Instance.Enable != _notification)
                    {
                        ANM_Wrapper.Instance.Enable = _notification;
                        ADebug.Log("DDD: Notification set to " + ANM_Wrapper.Instance.Enable);
                        var param = new System.Collections.Generic.Dictionary<string, string>() { {"isEnable", ANM_Wrapper.Instance.Enable.ToString()} };
                        Env.gameAnalytics.LogEvent("NOTIFICATIONS", "Notifications_Set_To", string.Empty, "Notifications_Set_To", null, null, param);
                    }                    
                }
                else
                {
                    if (ANM_Wrapper.Instance != null)
                    {
                        ANM_Wrapper.Instance.Enable = _notification;
                        ADebug.Log("DDD: GameSettingsData -> Initializing Notification to " + ANM_Wrapper.Instance.Enable);
                    }
                    else
                        ADebug.LogError("DDD: GameSettingsData.NotificationsEnabled -> Failed to set. ANM_Wrapper not initialized.");

                    // Set even when the wrapper was missing, so a failed first push is not retried
                    // by later sets.
                    _notificationInitialized = true;
                }
            }
        }
    }
}
