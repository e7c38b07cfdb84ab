/*
 * Manages two server-published tables (timed alerts and free-advertise entries) and a queue of
 * prize notifications kept in PlayerPrefs. RefreshContent, limited to once per REFRESH_PERIOD of
 * real time, downloads both tables to the temp cache. When a download completes, the file is
 * MD5-hashed and parsed again only if the hash has changed. Alerts also get sorted minute
 * thresholds in _timePoints, which TryToShowAlert compares with server time, saving the threshold
 * shown for each alert id. Prizes are requested when a command response carries pendingRewards,
 * saved as a delimited string, and shown by TryToShowRewards; RemoveRewardingEvent deletes saved
 * entries.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using System.IO;
using Zenmetor.Localization;
using System.Security.Cryptography;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Crittercism;
using UnityEngine;

namespace Services
{
    public class RewardEvents : Service
    {
        private const string ALERT_FILE_XML = "alertevents.xml";
        private const string ALERT_SHOWN_IDS = "alert_shown_ids";
        private const string REWARDEVENTS_KEY = "prizes";
        private const string REWARD_FILE_XML = "prizes.xml";
        private const string REWARD_EVENTS_FOR_SHOW = "reward_events_for_show";
        private const string FREE_ADVERTISE_FILE_XML = "freeadvertise.xml";
        /// <summary>
        /// Minimum gap in seconds of Time.realtimeSinceStartup between two RefreshContent
        /// downloads.
        /// </summary>
        private const float REFRESH_PERIOD = 15f;
        

        private AlertEvents  _alertEvents = new AlertEvents();
        private DownloadToFileAction _alertDownload;
        /// <summary>
        /// Maps an alert id to the minute threshold at which it was last shown. It is persisted as
        /// "id=minutes," pairs under ALERT_SHOWN_IDS and reloaded in StartUp.
        /// </summary>
        private Dictionary<string, int> _shownIds = new Dictionary<string, int>();
        /// <summary>
        /// For each alert, ascending thresholds in minutes counted back from its end time, built in
        /// UpdateAlerts. Alerts whose end is not after their begin get no entry.
        /// </summary>
        private Dictionary<MessagingAlertRef, List<int>> _timePoints = new Dictionary<MessagingAlertRef, List<int>>();
        /// <summary>
        /// Set while a checkForPrizes request is in flight so GetPrizes does not send a second one.
        /// It is cleared by the response or by Reset.
        /// </summary>
        private bool _rewardResponsePending;
        private FreeAdvertise _freeAdvertise = new FreeAdvertise();
        private DownloadToFileAction _freeAdvertiseDownload;
        private CommonValue<float> _alertDialogPause;
        /// <summary>
        /// Starts as DateTime.MinValue, so the pause check never holds back the first alert.
        /// </summary>
        private DateTime _lastAlertShowTime;
        /// <summary>
        /// float.MinValue makes the first RefreshContent call always pass the throttle.
        /// </summary>
        private float _lastRefreshTime = float.MinValue;

        /// <summary>
        /// Scans entries whose UTC window contains server time and returns true for the first one
        /// whose source parses, ignoring case, to the requested value; parameter then holds that
        /// entry's parameter. When no entry matches, or an exception ends the scan, parameter is
        /// reset to empty and false is returned.
        /// </summary>
        public bool TestFreeAdvertise(FreeAdvertise.Source source, out string parameter)
        {
            if (_freeAdvertise.refs != null)
            {
                try
                {
                    DateTime now = Env.serverTime.UtcNow;
                    foreach (var f in _freeAdvertise.refs)
                    {
                        if (f.begin_date_utc <= now && f.end_date_utc >= now)
                        {
                            parameter = f.parameter;
                            // Enum.Parse throws on a name that is not a Source value, and the
                            // catch below then abandons the whole scan.
                            FreeAdvertise.Source advSource = (FreeAdvertise.Source)Enum.Parse(typeof(FreeAdvertise.Source), f.source, true);
                            if (advSource == source)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            
            parameter = string.Empty;
            return false;
        }
        
        public void RefreshContent()
        {
            if (Time.realtimeSinceStartup - _lastRefreshTime < REFRESH_PERIOD)
            {
                return;
            }
            // The timestamp is taken before the downloads start, so a failed download also waits
            // out the full period.
            _lastRefreshTime = Time.realtimeSinceStartup;
            RefreshAlerts();
            RefreshFreeAdvertise();

            // Sent on every refresh that passes the throttle, right after both downloads have been
            // started.
            GameMessenger.Get<MessageRewardEventsChanged>().Send();
        }

        /// <summary>
        /// Shows saved prizes from the last entry back to the first. Nothing happens while no
        /// screen manager exists or a tutorial blocks dialogs.
        /// </summary>
        public void TryToShowRewards()
        {
            if (!ScreensManager.Exists() || TutorialProps.AnyDialogsBlockedByTutorialInProgress) return;

            var rewards = GetParsedSavedData();
            if (rewards != null && rewards.Count > 0)
            {
                // i lives outside the loop so the catch knows which entry threw. That entry is
                // deleted from the saved data so it cannot fail again, and the entries before it
                // wait until the next call.
                int i = rewards.Count - 1;
                try
                {
                    for (i = rewards.Count - 1; i >= 0; --i)
                    {
                        ShowPrizesDialog(rewards[i]);
                    }
                } 
                catch(Exception)
                {
                    if (rewards[i] != null)
                    {
                        RemoveRewardingEvent(rewards[i].refId);
                    }
                }
            }
        }

        /// <summary>
        /// For each alert inside its window, finds the smallest threshold at or above the minutes
        /// left. The dialog is shown only if that threshold has not been reached before and the
        /// pause has elapsed. Example: thresholds [60, 1440, 4320] with 100 minutes left select
        /// 1440, and a stored 1440 skips the alert. At 50 minutes left, 60 is selected; since 1440
        /// &gt; 60, the alert shows again.
        /// </summary>
        public void TryToShowAlert()
        {
            if (!ScreensManager.Exists() || TutorialProps.AnyDialogsBlockedByTutorialInProgress) return;
            
            foreach (var alert in _alertEvents.alerts)
            {
                if (string.IsNullOrEmpty(alert.id))
                    continue;
                DateTime now = Env.serverTime.UtcNow;
                if (now >= alert.begin_date_utc && now <= alert.end_date_utc)
                {
                    TimeSpan absLife = alert.end_date_utc - now;
                    int absMinutes = (int) absLife.TotalMinutes;

                    List<int> points = _timePoints[alert];

                    for (int i = 0; i < points.Count; ++i)
                    {
                        int point = points[i];
                        if (absMinutes <= point)
                        {
                            bool shownById = IsShownAlertByMinutes(alert.id, point);
                            bool shownByTime = IsShownAlertByTimes();
                            if (!shownById && !shownByTime)
                            {
                                ProcessAlertDialog(alert, point);
                            }
                            // Only the tightest matching threshold counts, so an alert can produce
                            // at most one dialog per call.
                            break;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Hooked to every command response in StartUp. A prize check is requested only when the
        /// response flags pending rewards.
        /// </summary>
        public void SetPrizesAvailable(BaseResponse response)
        {
            if (response.pendingRewards)
            {
                GetPrizes();
            }
        }

        /// <summary>
        /// Deletes the first saved entry with this refId and rewrites PlayerPrefs. Nothing is
        /// written when no entry matches.
        /// </summary>
        public void RemoveRewardingEvent(int id)
        {
            var events = GetParsedSavedData();
            if (events != null && events.Count > 0)
            {
                var rewardToDelete = events.Find(p => p.refId == id);
                if (rewardToDelete != null)
                {
                    events.Remove(rewardToDelete);
                    SavePrizesToPrefs(events);
                }
            }
        }

        public override void StartUp()
        {
            base.StartUp();

            // Every command response now passes through SetPrizesAvailable until ShutDown removes
            // the handler.
            Env.netflow.cmdResponseReceived += SetPrizesAvailable;

            try
            {
                string alertShownIds = PlayerPrefs.GetString(ALERT_SHOWN_IDS, string.Empty);
                if (!string.IsNullOrEmpty(alertShownIds))
                {
                    // Pairs that lack an '=' or a numeric value are skipped. A duplicate id makes
                    // Add throw; the catch then logs it and stops loading the remaining pairs.
                    var sectionsIds = alertShownIds.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in sectionsIds)
                    {
                        var pair = item.Split(new[] {'='}, StringSplitOptions.RemoveEmptyEntries);
                        if (pair.Length == 2)
                        {
                            int minutes = 0;
                            if (int.TryParse(pair[1], out minutes))
                            {
                                _shownIds.Add(pair[0], minutes);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Crittercism.LogHandledException(exception);
            }
        }

        public override void ShutDown()
        {
            Env.netflow.cmdResponseReceived -= SetPrizesAvailable;

            base.ShutDown();
        }

        /// <summary>
        /// Clears the in-flight flag so the next pending-rewards response can send a new request,
        /// even if no response ever arrived.
        /// </summary>
        public void Reset()
        {
            _rewardResponsePending = false;
        }

        private void RefreshFreeAdvertise()
        {
            // Downloads from the startup URL to a temp-cache file of the same name, which
            // OnFreeAdvertiseDownloadComplete then opens.
            string fileUrl = Env.props.GetStartupUrl() + "/" + FREE_ADVERTISE_FILE_XML;
            _freeAdvertiseDownload = DownloadToFileAction.DownloadToTempCachePath(fileUrl, FREE_ADVERTISE_FILE_XML);
            _freeAdvertiseDownload.Complete += action => OnFreeAdvertiseDownloadComplete();
            _freeAdvertiseDownload.Start();
        }

        private void RefreshAlerts()
        {
            // Same scheme as RefreshFreeAdvertise, for the alert table.
            string fileUrl = Env.props.GetStartupUrl() + "/" + ALERT_FILE_XML;
            _alertDownload = DownloadToFileAction.DownloadToTempCachePath(fileUrl, ALERT_FILE_XML);
            _alertDownload.Complete += action => OnAlertsDownloadComplete();
            _alertDownload.Start();
        }

        private void ProcessAlertDialog(MessagingAlertRef alertRef, int minutes)
        {
            // The threshold is stored and saved before the dialog opens. The show time is stamped
            // afterwards and starts the pause window that IsShownAlertByTimes checks.
            if (_shownIds.ContainsKey(alertRef.id))
            {
                _shownIds[alertRef.id] = minutes;
            }
            else
            {
                _shownIds.Add(alertRef.id, minutes);
            }

            SaveShownIds();

            ShowAlertDialog(alertRef);

            _lastAlertShowTime = Env.serverTime.UtcNow;
        }

        private void ShowAlertDialog(MessagingAlertRef alertRef)
        {
            AlertMessageDialog.Create(Strings.GetString(alertRef.title), Strings.GetString(alertRef.message), alertRef.icon_url, alertRef.end_date_utc, alertRef.show_timer);
        }

        private void SaveShownIds()
        {
            // Builds a string such as "a=60,b=1440,". The trailing comma is dropped by
            // RemoveEmptyEntries when StartUp reads it back.
            string result = string.Empty;
            foreach (var item in _shownIds)
            {
                result = result + item.Key + "=" + item.Value + ",";
            }
            // An empty dictionary writes nothing, so whatever string was saved before stays in
            // PlayerPrefs.
            if (!string.IsNullOrEmpty(result))
            {
                PlayerPrefs.SetString(ALERT_SHOWN_IDS, result);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// True when the alert was last shown at this threshold or a smaller one, meaning at this
        /// stage or a later one closer to its end.
        /// </summary>
        private bool IsShownAlertByMinutes(string id, int minutes)
        {
            return _shownIds.ContainsKey(id) && _shownIds[id] <= minutes;
        }

        private bool IsShownAlertByTimes()
        {
            // The pause setting is read from reference data once and cached. With its default of
            // 0, the check blocks only if server time has moved backwards since the last alert.
            if (_alertDialogPause == null)
            {
                _alertDialogPause = Env.play.reference.GetCommonValue<float>("alertDialogPauseSeconds", 0f);
            }
            double delta = (Env.serverTime.UtcNow - _lastAlertShowTime).TotalSeconds;
            return delta < _alertDialogPause.Get();
        }

        /// <summary>
        /// Renders each byte as two lowercase hex digits, so a 16-byte MD5 gives 32 characters. A
        /// null array gives an empty string.
        /// </summary>
        private string HashBytesToString(byte[] hash)
        {
            if (hash != null)
            {
                string res = string.Empty;
                for (int i = 0; i < hash.Length; ++i)
                {
                    res += hash[i].ToString("x2").ToLower();
                }
                return res;
            }
            return string.Empty;
        }        

        private void ShowPrizesDialog(RewardingEventRefsSave data)
        {
            if (!string.IsNullOrEmpty(data.rewardIds))
            {
                // At most the first three ';'-separated ids are looked up as store items for the
                // dialog. An entry with no ids is deleted instead of shown.
                var itemIdsForShow = data.rewardIds.Split(';');
                var storeItems = itemIdsForShow.Take(3).Select(id => Env.play.reference.Get<StoreItemRef>(id)).ToList();
                PrizeEventRewardDialog.Create(data.refId, storeItems, data.message, false);
            }
            else
            {
                RemoveRewardingEvent(data.refId);
            }
        }
        
        private void UpdateFreeAdvertise(Stream data)
        {
            using (data)
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                // Hashing reads the stream to its end, so it is rewound before the header check
                // and parser that follow.
                byte[] hash = md5.ComputeHash(data);
                data.Seek(0, SeekOrigin.Begin);
                string hashString = HashBytesToString(hash);

                // An unchanged hash skips parsing. The hash is saved only after a successful
                // parse, so a file that fails to parse is tried again on the next download.
                if (hashString != _freeAdvertise.md5)
                {
                    // The data's leading bytes decide between the binary parser and the default
                    // parser.
                    Reference reference = BinaryConfigHeader.DataStartsWith(data) ? new BinaryReference() : new Reference();
                    try
                    {
                        reference.ParseTablesInRow(data);

                        _freeAdvertise.md5 = hashString;
                        _freeAdvertise.refs = reference.GetAll<FreeAdvertiseRef>();
                        if (_freeAdvertise.refs == null)
                        {
                            _freeAdvertise.refs = new List<FreeAdvertiseRef>();
                        }
                    }
                    catch (Exception exception)
                    {
                        Crittercism.LogHandledException(exception);
                    }
                }
            }
        }

        private void UpdateAlerts(Stream data)
        {
            using (data)
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(data);
                // Rewound because hashing has read the stream to its end.
                data.Seek(0, SeekOrigin.Begin);
                string hashString = HashBytesToString(hash);

                if (hashString != _alertEvents.md5)
                {
                    Reference reference = BinaryConfigHeader.DataStartsWith(data) ? new BinaryReference() : new Reference();
                    try
                    {
                        reference.ParseTablesInRow(data);

                        _alertEvents.md5 = hashString;
                        _alertEvents.alerts = reference.GetAll<MessagingAlertRef>();
                        if (_alertEvents.alerts == null)
                        {
                            _alertEvents.alerts = new List<MessagingAlertRef>();
                        }

                        // Thresholds are rebuilt from scratch so they match the newly parsed alert
                        // list.
                        _timePoints.Clear();

                        foreach (var alert in _alertEvents.alerts)
                        {
                            TimeSpan timeSpan = alert.end_date_utc - alert.begin_date_utc;
                            if (timeSpan <= TimeSpan.Zero)
                            {
                                continue;
                            }
                            List<int> times = new List<int>();

                            if (!string.IsNullOrEmpty(alert.shown_time_points))
                            {
                                // shown_time_points is a comma list of minutes before the end;
                                // entries that are not integers are ignored.
                                var sections = alert.shown_time_points.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                                int minutes = 0;
                                foreach (var item in sections)
                                {
                                    if (int.TryParse(item, out minutes))
                                    {
                                        times.Add(minutes);
                                    }
                                }
                            }

                            int absMinutes = (int)timeSpan.TotalMinutes;
                            if (times.Count > 0)
                            {
                                // Sorts ascending, which TryToShowAlert relies on to find the
                                // tightest threshold first.
                                times.Sort(delegate(int first, int second)
                                {
                                    return first - second;
                                });
                            } 
                            else 
                            {
                                times.Add(absMinutes);
                            }

                            // The full duration is appended when it exceeds every listed point, so
                            // the alert also shows as soon as its window opens. Example: a window
                            // of 4320 minutes with "1440,60" becomes [60, 1440, 4320]. With no
                            // points listed, 4320 alone means the alert shows once, at the start.
                            var maxMinutes = times[times.Count-1];
                            if (maxMinutes < absMinutes)
                            {
                                times.Add(absMinutes);
                            }

                            _timePoints.Add(alert, times);
                        }
                    }
                    catch (Exception exception)
                    {
                        Crittercism.LogHandledException(exception);
                    }
                }
            }
        }

        private void OnAlertsDownloadComplete()
        {
            if (_alertDownload.success)
            {
                // The file is opened from the temp cache path the download wrote to, and
                // UpdateAlerts disposes it.
                Stream data = File.OpenRead(Path.Combine(Application.temporaryCachePath, ALERT_FILE_XML));
                if (data != null)
                {
                    UpdateAlerts(data);
                }
            }
        }
        
        private void OnFreeAdvertiseDownloadComplete()
        {
            if (_freeAdvertiseDownload.success)
            {
                Stream data = File.OpenRead(Path.Combine(Application.temporaryCachePath, FREE_ADVERTISE_FILE_XML));
                if (data != null)
                {
                    UpdateFreeAdvertise(data);
                }
            }
        }

        /// <summary>
        /// When you change structure, please change ";" and "-" to other nonconflict symbols
        /// </summary>
        private void SavePrizesToPrefs(List<RewardingEventRefsSave> data)
        {
            string dataForSave = string.Empty;
            // Writes records such as "refId-0,message-Hi,rewardIds-a;b,refId-1,...". Commas
            // separate both fields and records, so messages have their commas replaced before
            // saving. An empty list saves an empty string.
            for (int i = 0; i < data.Count; ++i)
            {
                dataForSave += string.Concat("refId-", data[i].refId,
                                             ",message-", data[i].message,
                                             ",rewardIds-", data[i].rewardIds,
                                             i == data.Count - 1 ? string.Empty : ",");
            }
            PlayerPrefs.SetString(REWARD_EVENTS_FOR_SHOW, dataForSave);
            PlayerPrefs.Save();
        }
        
        /// <summary>
        /// Returns the list that RefUtils.ReadAll parses from the saved string. If parsing throws,
        /// the saved string is cleared and an empty list is returned.
        /// </summary>
        private List<RewardingEventRefsSave> GetParsedSavedData()
        {
            string rewardsData = PlayerPrefs.GetString(REWARD_EVENTS_FOR_SHOW, string.Empty);
            List<RewardingEventRefsSave> resultList = null;
            
            try
            {
                resultList = RefUtils.ReadAll<RewardingEventRefsSave>(rewardsData);
            }
            catch (Exception)
            {
                PlayerPrefs.SetString(REWARD_EVENTS_FOR_SHOW, string.Empty);
                PlayerPrefs.Save();
                resultList = new List<RewardingEventRefsSave>();
            }

            return resultList;
        }

        /// <summary>
        /// One queued prize notification: a local sequence id, a message, and up to three store
        /// item ids joined with ';'.
        /// </summary>
        class RewardingEventRefsSave
        {
            public int refId;
            public string message;
            public string rewardIds;
        }

        private void AddPrizesToDelivery(List<RewardEventBody> givenRewards)
        {
            // New ids continue from the last saved entry's refId + 1, or from 0 when the queue is
            // empty. Example: a last refId of 4 and two new rewards give 5 and 6. Only the first
            // three reward ids of each reward are kept.
            var rewards = GetParsedSavedData();

            int newId = 0;

            if (rewards.Count > 0)
            {
                newId = rewards[rewards.Count - 1].refId + 1;
            }

            foreach (var reward in givenRewards)
            {
                var rewardString = string.Empty;
                int i;
                for (i = 0; i < reward.rewardIds.Count && i < 3; ++i)
                {
                    rewardString = rewardString + (i == 0 ? string.Empty : ";") + reward.rewardIds[i];
                }

                var data = new RewardingEventRefsSave();
                data.refId = newId++;
                // Commas would break the comma-delimited format that SavePrizesToPrefs writes, so
                // they become periods.
                data.message = reward.message != null ? reward.message.Replace(',', '.') : string.Empty;
                data.rewardIds = rewardString;
                rewards.Add(data);
            }
            SavePrizesToPrefs(rewards);
        }
        
        private void OnCheckPrizesResponse(Cmd_checkForPrizes.Response response)
        {
            // Clears the in-flight flag first. New rewards are saved and then offered right away.
            _rewardResponsePending = false;
            
            if (response.rewards != null && response.rewards.Count > 0)
            {
                AddPrizesToDelivery(response.rewards);
                TryToShowRewards();
            }
        }

        private void GetPrizes()
        {
            // During a tutorial or gameplay nothing is sent and the flag stays clear, so a later
            // flagged response tries again.
            if (Env.play.rules.gameState.TutorialData.InProgress() || GameplayController.Present)
                return;

            if (!_rewardResponsePending)
            {
                _rewardResponsePending = true;
                var request = new Cmd_checkForPrizes.Request.Parameters();

                Env.cgs.SendCmd_checkForPrizes(request, OnCheckPrizesResponse);
            }
        }
    }
}
