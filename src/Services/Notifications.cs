/*
 * Schedules device local notifications through ANM_Wrapper while the app is in the background, and
 * clears them when it starts or returns. On pause, once the play state is loaded, the whole
 * schedule is cleared and rebuilt from current game state. It covers upgrade completion, supply
 * and energy refill, mission timer resets, endless mode, clan war attacks and fixed reminders. The
 * enabled flag lives in PlayerPrefs, and local notifications also need the game settings flag. The
 * mission list comes from CacheReferenceData and is nulled by Reset, so it must be cached again
 * before the next rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

namespace Services
{
    public class Notifications : Service
    {
        const string NOTIFICATIONS_PREFS_KEY = "notifications_enabled";

        List<Zenmetor.ContractKiller3.Model.MissionRef> _timeResetedMissions = new List<Zenmetor.ContractKiller3.Model.MissionRef>();

        public override void StartUp()
        {
            base.StartUp();

            ClearAllDeviceLocalNotifications();
        }

        public override void OnApplicationPause(bool pause)
        {
            base.OnApplicationPause(pause);

            // Clearing before creating stops each pause from adding a second copy of the schedule.
            // Creation waits for PlayStateLoaded because it reads game state.
            if (pause)
            {
                if (Env.flags.Has(EnvFlags.PlayStateLoaded))
                {
                    ClearAllDeviceLocalNotifications();

                    CreateAllLocalDeviceNotifications();
                }
            }
            else
            {
                // On resume every pending notification is removed, so they can fire only while the
                // app is away.
                ClearAllDeviceLocalNotifications();
            }
        }

        #region Interface

        /// <summary>
        /// Gets the push token.
        /// </summary>
        /// <value>The push token.</value>
        public string pushToken
        {
            get
            {
                //not assigned for now
                return "Not assigned";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the local/remote notifications are enabled.
        /// </summary>
        /// <value><c>true</c> if local/remote notifications are enabled; otherwise, <c>false</c>.</value>
        public bool anyNotificationsEnabled
        {
            get
            {
                // A missing key reads as 0, so notifications count as off until the setter stores
                // 1.
                return PlayerPrefs.GetInt(NOTIFICATIONS_PREFS_KEY, 0) > 0;
            }
            set
            {
                PlayerPrefs.SetInt(NOTIFICATIONS_PREFS_KEY, value == false ? 0 : 1);

                // Only enabling has side effects: it turns on the game settings flag, sends the
                // settings, starts push setup and schedules local notifications at once. Disabling
                // just stores 0 and does not clear notifications already scheduled.
                if ( value == true )
                {
                    Env.play.rules.gameState.gameSettingsData.NotificationsEnabled = true;
                    Env.play.SetGameSettings(Env.play.rules.gameState.gameSettingsData);

                    Env.playhaven.InitPushNotifications();
                    CreateAllLocalDeviceNotifications();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the local notifications are enabled.
        /// </summary>
        /// <value><c>true</c> if local notifications are enabled; otherwise, <c>false</c>.</value>
        public bool localNotificationsEnabled
        {
            get
            {
                // Both the stored preference and the game settings flag must be on.
                return anyNotificationsEnabled && Env.play.rules.gameState.gameSettingsData.NotificationsEnabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the push notifications are enabled.
        /// </summary>
        /// <value><c>true</c> if push notifications are enabled; otherwise, <c>false</c>.</value>
        public bool pushNotificationsEnabled
        {
            get
            {
                return anyNotificationsEnabled;
            }
        }

        /// <summary>
        /// Clears the values that can not be processed until the reference data is available.
        /// </summary>
        public void Reset()
        {
            // CacheReferenceData must run again before CreateAllLocalDeviceNotifications reads
            // this list.
            _timeResetedMissions = null;
        }

        void CreateAllLocalDeviceNotifications()
        {
            if (!localNotificationsEnabled)
                return;

            DateTime nowTime = Env.serverTime.UtcNow;
            Zenmetor.ContractKiller3.Model.IReference reference = Env.play.reference;
            string[] upgrades = Env.play.GetUpgradesStartedWithTimer();
            string equippedBaseUnitset = Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
            string notificationMessage;

            // Each entry is read as an upgrade id and an owner id separated by a comma. Entries of
            // two characters or fewer, or without a comma, are skipped.
            if (upgrades != null && upgrades.Length > 0)
            {
                //base upgrades notifications
                float maxWpnUpSeconds = -1;
                float maxBaseUpSeconds = -1;

                //find the upgrade which will be completed latest
                for (int i = 0; i < upgrades.Length; i++)
                {
                    string val = upgrades[i];
                    if (String.IsNullOrEmpty(val))
                        continue;

                    if (val.Length <= 2)
                        continue;

                    string[] valStrings = val.Split(",".ToCharArray());
                    if (valStrings.Length <= 1)
                        continue;

                    // An entry is a base upgrade when its second field equals the equipped base
                    // unit set. Otherwise the second field is a weapon id and the first field is
                    // one of that weapon's upgrade ids.
                    bool baseUpgrade = equippedBaseUnitset == valStrings[1];

                    //upgrade started
                    string watchdogUpgradeId;
                    if (baseUpgrade)
                    {
                        var baseUpgradeRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.BaseUpgradeRef>(valStrings[0]);
                        watchdogUpgradeId = Env.play.GetStoreItemFor(baseUpgradeRef).id;
                    }
                    else
                    {
                        var weaponRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.PlayerWeaponRef>(valStrings[1]);
                        var upgrade = weaponRef.upgrades.Find(u => u.id == valStrings[0]);
                        watchdogUpgradeId = Env.play.rules.GetWatchdogItemIdForWeaponUpgrade(weaponRef, upgrade);
                    }

                    float upgradedIn = Env.watchdog.GetSecondsToEndWatchdog(watchdogUpgradeId);
                    // Only the longest remaining time of each kind is kept. At most one weapon and
                    // one base notification are made, each timed for the last upgrade of its kind
                    // to finish.
                    if (!baseUpgrade)
                    {
                        if (upgradedIn > maxWpnUpSeconds)
                        {
                            maxWpnUpSeconds = upgradedIn;
                        }
                    }
                    else
                    {
                        if (upgradedIn > maxBaseUpSeconds)
                        {
                            maxBaseUpSeconds = upgradedIn;
                        }
                    }
                }

                //write the message and call a method to create the notification at specified time
                if (maxWpnUpSeconds > 0)
                {
                    notificationMessage = Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_YOUR_WEAPON_UPGRADE_HAS_COMPLETED!");
                    CreateLocalDeviceNotification(notificationMessage, new TimeSpan(0, 0, (int)maxWpnUpSeconds));
                }
                if (maxBaseUpSeconds > 0)
                {
                    notificationMessage = Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_YOUR_BASE_HAS_BEEN_UPGRADED_SUCCESSFULLY!");
                    CreateLocalDeviceNotification(notificationMessage, new TimeSpan(0, 0, (int)maxBaseUpSeconds));
                }
            }

            //supply center is full
            if (!Env.supplyCollector.full)
            {
                var baseDescriptor = Env.play.GetEquippedBaseDescriptor();
                // Missing supply divided by the per-second rate: at 25% of a cap of 400, dif is
                // 300, and at 360 per hour (0.1 per second) timeToFull is 3000 seconds.
                float dif = (float)((1.0f - Env.supplyCollector.supplyPercent) * baseDescriptor.supply_cap);
                int timeToFull = (int)(dif / (baseDescriptor.tc_generation_per_hour / 3600.0f));
                notificationMessage = Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_3C_SUPPLY_IS_FULL");
                CreateLocalDeviceNotification(notificationMessage, new TimeSpan(0, 0, timeToFull));
            }

            //energy is full
            if (!Env.energy.Full)
            {
                int maxEnergy = Env.play.rules.GetMaxEnergy();
                int restorationTime = Zenmetor.ContractKiller3.Model.RefUtils.GetInt(reference, "energy_restore_time");
                int timeToFull = Env.energy.SecondsBeforeRestoring;
                // The next bar arrives after SecondsBeforeRestoring, and each further missing bar
                // adds one restore period. With max 10, 7 bars, 120 s to the next bar and 600 s
                // per bar, the wait is 120 + 2 × 600 = 1320 seconds.
                if (maxEnergy - Env.play.rules.gameState.PlayerData.EnergyBars > 1)
                {
                    timeToFull += (maxEnergy - Env.play.rules.gameState.PlayerData.EnergyBars - 1) * restorationTime;
                }
                notificationMessage = Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_ENERGY_IS_FULL");
                CreateLocalDeviceNotification(notificationMessage, new TimeSpan(0, 0, timeToFull));
            }

            // missions
            if ( _timeResetedMissions.Count > 0 )
            {
                for ( int i = 0; i < _timeResetedMissions.Count; i++ )
                {
                    // Each cached mission that is both locked by its timer and shown gets its own
                    // notification at its reset time.
                    if ( Env.play.rules.IsMissionLockedByTimer((string)_timeResetedMissions[i].id, nowTime) &&  Env.play.IsMissionShown((string)_timeResetedMissions[i].id))
                    {
						int timeToReset = (int)(Env.play.GetTimeWhenMissionResets(_timeResetedMissions[i]) - nowTime).TotalSeconds;            
                        notificationMessage = Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_NEW_CONTRACTS_ARE_AVAILABLE");
                        CreateLocalDeviceNotification(notificationMessage, new TimeSpan(0, 0, timeToReset));
                    }
                }
            }
            
            //endless - available again after reset
            if (Env.play.rules.GetEndlessModeRules().IsModeAvailable(nowTime))
            {
                var endAt = Env.play.rules.GetEndlessModeRules().GetEndlessModeLockEndTime();
                // A lock end that has already passed produces no notification.
                if (endAt > nowTime)
                {
                    var d = endAt - nowTime;
                    notificationMessage = Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_ENDLESS_MODE_AVAILABLE");
                    CreateLocalDeviceNotification(notificationMessage, d);
                }
            }

            //clan war available
            if (Env.clan.rules.IsInClan() && Env.clan.warRules.IsWarInProgress())
            {
                var timeTillNextAttack = Env.clan.warRules.GetTimeTillNextAttack(Env.clan.rules.GetCurrentMember().player_info.playerId, nowTime);
                // MaxValue and MinValue are treated as meaning there is no known attack time.
                if (timeTillNextAttack != TimeSpan.MaxValue && timeTillNextAttack != TimeSpan.MinValue)
                {
                    notificationMessage = Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_CLAN_WAR_ATTACK_AVAILABLE");
                    CreateLocalDeviceNotification(notificationMessage, timeTillNextAttack);
                }
            }

            // These reminders at 3, 7, 14 and 21 days after the pause are always added whenever
            // local notifications are enabled.
            CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_STREETS_ARE_UNSAFE"), new TimeSpan(3, 0, 0, 0));
            CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_YOU_HAVE_MISSIONS"), new TimeSpan(7, 0, 0, 0));
            CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_HELP_US"), new TimeSpan(14, 0, 0, 0));
            CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "LID_WHERE_DID_YOU_GO"), new TimeSpan(21, 0, 0, 0));

            RegisterAllCreatedLocalDeviceNotification();
        }

        void CreateLocalDeviceNotification(string message, TimeSpan span)
        {
            // The span is converted to whole seconds from now, and no extra data is passed.
            ANM_Wrapper.Instance.SendNotificationSecsFromNow(Convert.ToInt32(span.TotalSeconds), message, null);
        }

        void RegisterAllCreatedLocalDeviceNotification()
        {
        }

        /// <summary>
        /// Clears all device local notifications.
        /// </summary>
        public void ClearAllDeviceLocalNotifications()
        {
            ANM_Wrapper.Instance.ClearAllNotifications();
        }

        public void ClearNotificationsCount()
        {
            if (!anyNotificationsEnabled)
                return;

            // Not supported when using ANM
        }        

        public void TryShowEnableAnyNotificationsPopup()
        {
            if (anyNotificationsEnabled)
                return;

            // During the elite mode tutorial this waits until that tutorial allows dialogs.
            if (Zenmetor.ContractKiller3.TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs)
                return;

            // No popup is created here: the setter switches notifications on directly, with all
            // its side effects.
            anyNotificationsEnabled = true;
            Env.play.rules.gameState.gameSettingsData.NotificationsEnabled = true;
        }

        /// <summary>
        /// Caches all required parameters from reference for notification creation.
        /// </summary>
        public void CacheReferenceData()
        {
            // Keeps only missions that are not hidden and have a positive reset_timer, since those
            // are the ones whose reset can be announced.
            _timeResetedMissions = Env.play.reference.GetAll<Zenmetor.ContractKiller3.Model.MissionRef>().FindAll(m => { return !m.hidden && m.reset_timer > 0; });
        }

        #endregion
    }

}
