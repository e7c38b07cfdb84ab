/*
 * Collects gameplay, economy, purchase, ad, push, social, clan-war and content-download events and
 * forwards each one as a record (three category strings, a name, an optional value and level, and
 * a string map) to every registered analytic sender. Public event methods fill an EconomyContext,
 * IAPContext or ADContext, combine data-group dictionaries through Merge, where the first value
 * seen for a key wins, and end in LogEvent. Until senders exist, every enabled sender reports
 * inited and throttling is inited, LogEvent buffers events in _cachedEvents, and Update replays
 * them once readiness turns true. Senders are created only by UpdateAnalyticState, so nothing
 * reaches a sender before that call. Calculator's GUID maps tie ad views, currency and item
 * sources, and sinks together across calls, and the fields for the current video offer and ad
 * GUIDs carry that link between the ad methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ABTesting;
using Analytics;
using LitJson;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.AssetBundles;
using Zenmetor.Crittercism;
using Zenmetor.ZenmetorAnalytic;

namespace Services
{
    /// <summary>
    /// Overrides the Service lifecycle hooks. The public fields are sub-trackers that callers reach
    /// directly; here memTrack follows this service's lifecycle and deepLinking supplies the DL
    /// data group.
    /// </summary>
    public class GameAnalytics : Service
    {
        /// <summary>
        /// Consulted for every event by st1/st2 in LogEvent. Its wasInited flag is also part of the
        /// readiness test in AllWasInited, so events are buffered until it is set.
        /// </summary>
        public Analytics.AnalyticThrottling throttling = new Analytics.AnalyticThrottling();
        /// <summary>
        /// Started, updated and shut down from this service's own StartUp, Update and ShutDown, in
        /// that same order relative to the base calls.
        /// </summary>
        public Zenmetor.ContractKiller3.MemTrackAnalytics memTrack = new Zenmetor.ContractKiller3.MemTrackAnalytics();
        public Zenmetor.ContractKiller3.CKTVAnalytics cktv = new Zenmetor.ContractKiller3.CKTVAnalytics();
        public Zenmetor.ContractKiller3.TutorialAnalytics tutorial = new Zenmetor.ContractKiller3.TutorialAnalytics();
        public Zenmetor.ContractKiller3.DeepLinkingAnalytics deepLinking = new Zenmetor.ContractKiller3.DeepLinkingAnalytics();
        public Zenmetor.ContractKiller3.ChatAnalytics chatAnalytics = new Zenmetor.ContractKiller3.ChatAnalytics();
        public Zenmetor.ContractKiller3.ClanAnalytics clanAnalytics = new Zenmetor.ContractKiller3.ClanAnalytics();

        /// <summary>
        /// Maps the exact runtime type of a store item's item to a fixed category label that
        /// replaces the store category id in GetItemCategoryByStoreItemRef. Lookup uses GetType(),
        /// so a subclass of a listed type is not matched and falls back to the store category.
        /// Example: an item of type RobotEvolveRef is reported as "ROBOT", and both ClanWarFieldRef
        /// and ClanCraftPartRef become "MAP".
        /// </summary>
        private Dictionary<Type, string> _categoriesSpecialAnalyticNames = new Dictionary<Type, string>
        {
            {typeof(ChallengeRefillRef), "CHALLENGE"},
            {typeof(MysteryBoxRef), "MB"},
            {typeof(MysteryBoxFreeSpinRef), "MB_FREE"},
            {typeof(ClanWarFieldRef), "MAP"},
            {typeof(ClanCraftPartRef), "MAP"},
            {typeof(TrapRef), "TRAP"},
            {typeof(RobotRef), "ROBOT"},
            {typeof(RobotEvolveRef), "ROBOT"}
        };

        /// <summary>
        /// Set by AD__AD_WINDOW and cleared by the partner overload of AD__AD_CLICKED, Clear_CVA_AD
        /// and RegisterEndWatchingVideo. While it is non-null, AD__AD_DISPLAY reports the offer's
        /// type instead of the caller's ad type, and the video GUID is stored under that type
        /// rather than in the partner list.
        /// </summary>
        private CVAOfferRef _currentCVAOffer = null;
        /// <summary>
        /// Makes FIRST_GAMEPLAY log its event once per instance of this service, while the
        /// load-time recording in that method still runs on every call.
        /// </summary>
        private bool _firstGamePlayEventSent = false;
        /// <summary>
        /// True while a clan leaderboard request is in flight; UpdateLeaderboards drops new
        /// requests until the response arrives, so at most one is outstanding.
        /// </summary>
        private bool _leaderboardInSync = false;
        /// <summary>
        /// Readiness as seen by the previous Update that had buffered events; compared with the
        /// current readiness to replay the buffer only when it changes from false to true.
        /// </summary>
        private bool _allSendersWasInited = false;
        /// <summary>
        /// Stays null until TryAddSenders runs from UpdateAnalyticState. The per-sender loops in
        /// this class check for null, and LogEvent relies on AllWasInited returning false for null.
        /// </summary>
        private List<IAnalyticSender> _senders;
        /// <summary>
        /// GUID of the latest interstitial display; created by AD__AD_DISPLAY_VGP and cleared by
        /// AD__AD_CLICKED_VGP after being attached to the click.
        /// </summary>
        private string _vgpGUID = string.Empty;
        /// <summary>
        /// GUID tying together the window, click, display and later conversion of one video ad;
        /// empty when no video flow is active.
        /// </summary>
        private string _videoAdsGUID = string.Empty;

        /// <summary>
        /// Snapshot of one LogEvent call kept while the senders are not ready. The data dictionary
        /// is held by reference, so a caller that changes it afterwards changes what is replayed.
        /// </summary>
        private class EventData
        {
            public string st1;
            public string st2;
            public string st3;
            public string name;
            public int? value;
            public int? level;
            public Dictionary<string, string> data;
            public bool tutorial;

            public EventData(string nst1, string nst2, string nst3, string n, int? v, int? l, Dictionary<string, string> d, bool t)
            {
                st1 = nst1;
                st2 = nst2;
                st3 = nst3;
                name = n;
                value = v;
                level = l;
                data = d;
                tutorial = t;
            }
        }

        /// <summary>
        /// Filled by LogEvent while readiness is false and emptied only by SendCachedEvents, after
        /// which events are replayed in arrival order.
        /// </summary>
        private List<EventData> _cachedEvents = new List<EventData>();

        public GameAnalytics()
        {
        }

        #region System

        /// <summary>
        /// Also installs two callbacks so events raised by the dynamic content pipeline and by the
        /// A/B testing resolver go through this service. Both merge the caller's map first, so
        /// caller keys win over the A/B group, and both use the LogEvent overload that reports
        /// exceptions instead of throwing.
        /// </summary>
        public override void StartUp()
        {
            base.StartUp();
            memTrack.StartUp();
            // The callback receives (name, st1, st2, st3, level, value, data) and reorders it to
            // LogEvent's (st1, st2, st3, name, value, level, data); keep this mapping if either
            // signature changes.
            DynamicContent.OnAnalyticSender = (string n, string st1, string st2, string st3, int? l, int? v, Dictionary<string, string> d) =>
            {
                Dictionary<string, string> data = Merge(d, GetDataGroupAB());
                LogEvent(st1, st2, st3, n, v, l, data);
            };
            TelbetoABTestingResolver.regularLogEventFallback = (string n, string st1, string st2, string st3, int? l, int? v, Dictionary<string, string> d) =>
            {
                Dictionary<string, string> data = Merge(d, GetDataGroupAB());
                LogEvent(st1, st2, st3, n, v, l, data);
            };
        }

        public override void ShutDown()
        {
            base.ShutDown();
            memTrack.ShutDown();
        }

        /// <summary>
        /// The readiness check runs only while events are waiting, so events logged after readiness
        /// bypass the buffer and this block does no work in steady state.
        /// </summary>
        public override void Update()
        {
            base.Update();
            memTrack.Update();
            if (_cachedEvents.Count > 0)
            {
                bool allWasInited = AllWasInited();
                // Replays only on the first Update that sees readiness after a buffered stretch;
                // if readiness is already true on the first check, the flag starts false, so the
                // buffer is still flushed.
                if (allWasInited && !_allSendersWasInited)
                    SendCachedEvents();
                _allSendersWasInited = allWasInited;
            }
        }

        /// <summary>
        /// On resume, and only once the play state has been loaded, a fresh player-info snapshot is
        /// sent.
        /// </summary>
        public override void OnApplicationPause(bool pause)
        {
            if (!pause && Env.flags.Has(EnvFlags.PlayStateLoaded)) APP__GAME_PLAYER_INFO();
        }
        #endregion

        /// <summary>
        /// Returns the first sender's device id, or an empty string before UpdateAnalyticState has
        /// created the senders.
        /// </summary>
        public string GetDeviceAnalyticId()
        {
            return _senders != null && _senders.Count > 0 ? _senders[0].GetDeviceId() : string.Empty;
        }

        /// <summary>
        /// The state argument is not read; the player-info event is built from the current global
        /// play state.
        /// </summary>
        public void AssignPlaystate(GameState state)
        {
            APP__GAME_PLAYER_INFO();
        }

        #region DataGroup

        /// <summary>
        /// Read from reference data on every access, so a reference reload is seen without
        /// restarting this service.
        /// </summary>
        public string iapAnalyticPrefix
        {
            get { return Env.play.reference.GetString("iap_analytic_prefix"); }
        }
        #endregion

        #region ID Section

        /// <summary>
        /// Two shapes: without the analytics id, a one-field JSON string is built by concatenation,
        /// for example player id p1 gives {"playerId":"p1"}; with it, CustomIdJson is serialised by
        /// JsonMapper with the player id, the first sender's device id and the game code.
        /// </summary>
        public string GetIdForPartnerSDK(bool includeAnalyticsId)
        {
            if (!includeAnalyticsId)
            {
                return "{\"playerId\":\"" + Telbeto.Instance.playerInfo.playerId + "\"}";
            }

            var json = new CustomIdJson();
            json.playerId = Telbeto.Instance.playerInfo.playerId;
            json.analyticDeviceId = GetDeviceAnalyticId();  
            json.analyticGameName = Env.ids.gameCode;  
           
            return JsonMapper.ToJson(json);
        }

        /// <summary>
        /// Serialised by LitJson, which uses the public field names as the JSON keys, so renaming a
        /// field changes the output.
        /// </summary>
        private class CustomIdJson
        {
            public string playerId;
            public string analyticDeviceId;
            public string analyticGameName;
        }
        #endregion

        #region Analytic processing
        /// <summary>
        /// These forwarders only pass gameplay signals to Calculator's running state; the methods
        /// themselves log no event.
        /// </summary>
        public void OnCountableConsumed(CountableItemType type)
        {
            Calculator.OnCountableConsumed(type);
        }

        public void OnArmorDamaged()
        {
            Calculator.OnArmorDamaged();
        }

        public void OnPlayerReceivedDamage(string enemy, float damage)
        {
            Calculator.OnPlayerReceivedDamage(enemy, damage);
        }

        public void OnObjectiveResult(ObjectiveResult result)
        {
            Calculator.OnObjectiveResult(result);
        }

        /// <summary>
        /// Detects clan-war transitions by comparing the war id stored in Calculator with one
        /// generated from the current clan state and server time. A recorded war that changed is
        /// first closed (optionally with trophy counts from the league leaderboard) and a new war
        /// is then opened with season trophy counts. Each leaderboard step is asynchronous and its
        /// callback calls this method again, so the remaining steps are evaluated against
        /// Calculator's updated state. With no current war, only the clan-war counters are
        /// refreshed.
        /// </summary>
        public void OnWarStateUpdated()
        {
            // Refreshes the current leaderboard events first, because the season leaderboard name
            // used below is looked up from them.
            Env.leaderboards.UpdateCurrentEvents();
            string lastClanWarId = Analytics.Calculator.GetClanWarId();
            string currentWarId = Analytics.Calculator.GenerateClanWarId(Env.clan.rules.state, Env.serverTime.UtcNow);
            // An unchanged war id means there is no transition to report.
            if (lastClanWarId.Equals(currentWarId))
                return;

            // A war was recorded and the id differs, so that war has ended or been replaced and
            // must be closed before a new one is opened.
            if (!string.IsNullOrEmpty(lastClanWarId))
            {
                String lastClanId = Analytics.Calculator.CreateClanId(Env.clan.rules.state);
                String lastMyClanId = Analytics.Calculator.GetMyClanIdOnWar();

                // Results are reported only if the recorded war belonged to the clan the player is
                // in now; otherwise the war is closed silently by FinishClanWar below.
                if (lastClanId.Equals(lastMyClanId))
                {
                    string leaderboardName = Analytics.Calculator.GetClanWarLeague();
                    if (!string.IsNullOrEmpty(leaderboardName))
                    {
                        string myClanName = Env.clan.rules.state.name;
                        string oppClanName = Analytics.Calculator.GetClanWarOppClanName();
                        List<string> clans = new List<string>();
                        clans.Add(myClanName);
                        clans.Add(oppClanName);
                        // Asynchronous: the method returns right after this call, and the
                        // callback's re-entry handles opening the next war.
                        UpdateLeaderboards(leaderboardName, clans, delegate(GetLeaderboardEntriesMessage resp)
                        {
                            if (resp.succeeded)
                            {
                                // Entries are matched by ownerId against the two clan names;
                                // entries for any other owner are ignored and leave the previous
                                // trophy values in place.
                                for (int i = 0; i < resp.response.entries.Count; i++)
                                {
                                    RankedLeaderboardEntry entry = resp.response.entries[i];
                                    if (myClanName.Equals(entry.ownerId))
                                    {
                                        long clanPoints = entry.value;
                                        Analytics.Calculator.SetClanSeasonTrophies(clanPoints.ToString());
                                    }
                                    else if (oppClanName.Equals(entry.ownerId))
                                    {
                                        Analytics.Calculator.SetClanWarOppTrophies(entry.value.ToString());
                                    }
                                }
                     
                                // Only a successful response ends and finishes the war. On failure
                                // FinishClanWar is skipped, so the re-entry below finds the same
                                // recorded war and requests the leaderboard again.
                                AW__WAR_ENDED();
                                Analytics.Calculator.FinishClanWar();
                            }
                            OnWarStateUpdated();
                        });
                        return;
                    }
                    else
                    {
                        // Without a league name there are no trophies to fetch, so WAR_ENDED is
                        // logged straight away and the war is finished synchronously below.
                        AW__WAR_ENDED();
                    }
                }
                // Reached only when no leaderboard request was issued for the old war; execution
                // then continues to the new-war check.
                Analytics.Calculator.FinishClanWar();
            }

            // A non-empty generated id means a war is running now and has not been recorded yet.
            if (!string.IsNullOrEmpty(currentWarId))
            {
                string myClanName = Env.clan.rules.state.name;
                // With no war object in the clan state the opponent name is empty, so no
                // leaderboard entry can match it and its trophies stay "null".
                string oppClanName = Env.clan.rules.state.war == null
                    ? string.Empty
                    : Env.clan.rules.state.war.enemyClanId;
                List<string> clans = new List<string>();
                clans.Add(myClanName);
                clans.Add(oppClanName);
                UpdateLeaderboards(Env.leaderboards.GetCurrentEventTelbeToName(EventType.ClanWarsSeasonEvent),
                    clans, delegate(GetLeaderboardEntriesMessage resp)
                    {
                        if (resp.succeeded)
                        {
                            // Both trophy values are reset to the literal "null" first, so a clan
                            // missing from the response is not reported with a value from an
                            // earlier war.
                            Analytics.Calculator.SetClanSeasonTrophies("null");
                            Analytics.Calculator.SetClanWarOppTrophies("null");

                            for (int i = 0; i < resp.response.entries.Count; i++)
                            {
                                RankedLeaderboardEntry entry = resp.response.entries[i];
                                if (myClanName.Equals(entry.ownerId))
                                {
                                    long clanPoints = entry.value;
                                    Analytics.Calculator.SetClanSeasonTrophies(clanPoints.ToString());
                                }
                                else if (oppClanName.Equals(entry.ownerId))
                                {
                                    Analytics.Calculator.SetClanWarOppTrophies(entry.value.ToString());
                                }
                            }
                            // The war is recorded and WAR_STARTED logged only after the trophy
                            // values are set, so the AW data group of that event carries them.
                            Analytics.Calculator.StartClanWar(currentWarId);
                            AW__WAR_STARTED();
                        }
                        OnWarStateUpdated();
                    }
                );
            }
            else
            {
                // No war is running: the counters are checked and refreshed from the clan state
                // without logging an event.
                Analytics.Calculator.CheckClanWarCounters(Env.clan.rules.state);
                Analytics.Calculator.UpdateClanWarsCounter(Env.clan.rules.state);
            }
        }

        #endregion

        #region Base methods
        /// <summary>
        /// The only place in this class that creates senders; each sender then loads its settings
        /// from the environment result. Must run before any event can leave the buffer.
        /// </summary>
        public void UpdateAnalyticState(DCPGetEnvironment.Result result)
        {
            TryAddSenders();
            if (_senders != null)
            {
                for (int i = 0; i < _senders.Count; ++i)
                    _senders[i].LoadFromConfigs(result);
            }
        }

        /// <summary>
        /// Clears Calculator's session-scoped values.
        /// </summary>
        public void ResetSession()
        {
            Analytics.Calculator.ResetSessionParameters();
        }
        
        /// <summary>
        /// Forwards the user id to each sender; before senders exist the call has no effect and is
        /// not remembered.
        /// </summary>
        public void SetTelbeToUserId(String userId)
        {
            if (_senders != null)
            {
                for (int i = 0; i < _senders.Count; i++)
                    _senders[i].SetTelbeToUserId(userId);  
            }
        }

        /// <summary>
        /// Concatenates each sender's ids with no separator, for example "a" and "b" give "ab";
        /// empty before senders exist.
        /// </summary>
        public string GetIdsInfo()
        {
            string result = string.Empty;
            if (_senders != null)
            {
                for (int i = 0; i < _senders.Count; i++)
                    result += _senders[i].GetIds();  
            }
            return result;
        }

        #endregion

        #region IAP methods

        /// <summary>
        /// Logged under IAP with the current screen as name, no value and the last played mission
        /// level.
        /// </summary>
        public void IAP_ADD_SUBSCRIPTION(IAPContext context)
        {
            LogEvent("IAP", "IAP_ADD_SUBSCRIPTION", string.Empty,
                Calculator.CurrentScreen(),
                null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForIAPEvents(context));
        }

        /// <summary>
        /// Same as the add-subscription event but with no level.
        /// </summary>
        public void IAP_COMPARE_SUBSCRIPTION(IAPContext context)
        {
            LogEvent("IAP", "IAP_COMPARE_SUBSCRIPTION", string.Empty,
                Calculator.CurrentScreen(),
                null, null,
                MergeDataForIAPEvents(context));
        }

        /// <summary>
        /// When called without an argument the context is default(IAPContext).
        /// </summary>
        public void IAPS__ADD_CURRENCY_BTN_CLICKED(IAPContext context = default)
        {
            LogEvent("IAP", "IAP_ADD_CURRENCY_CLICKED", string.Empty, 
                Calculator.CurrentScreen(),
                null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForIAPEvents(context));
        }

        /// <summary>
        /// No purchase events are logged on jailbroken devices. Name is the pack and value the
        /// cost, both derived from the context by Calculator.
        /// </summary>
        public void IAPS__PURCHASE_CLICKED(IAPContext context)
        {
            if (Integrity.IsJailbroken()) return;

            LogEvent("IAP", "IAP_PURCHASE_CLICKED", string.Empty, 
                Calculator.IAPPack(context),
                Calculator.IAPCost(context),
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForIAPEvents(context));
        }

        public void IAPS__PURCHASE_CANCELED(IAPContext context)
        {
            if (Integrity.IsJailbroken()) return;

            LogEvent("IAP", "IAP_CANCEL_CLICKED", string.Empty,
                Calculator.IAPPack(context),
                Calculator.IAPCost(context),
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForIAPEvents(context));
        }

        public void IAPS__PURCHASE_FAILED(IAPContext context)
        {
            if (Integrity.IsJailbroken()) return;

            // Marked as failed before the context reaches Calculator and the IAP data group below.
            context.failed = true;

            LogEvent("IAP", "IAP_FAIL", string.Empty,
                Calculator.IAPPack(context),
                Calculator.IAPCost(context),
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForIAPEvents(context));
        }

        /// <summary>
        /// Merge keeps the first value for each key, so groups earlier in this list win on key
        /// collisions; the IAP group is built in full mode.
        /// </summary>
        private Dictionary<string, string> MergeDataForIAPEvents(IAPContext context)
        {
            return Merge(
                GetDataGroupPLST(false), // GOT 
                GetDataGroupAB(), // GOT
                GetDataGroupNAV(), // GOT
                GetDataGroupDL(), // GOT 
                GetDataGroupIAP(context, true),
                GetDataGroupCPLST(false),
                GetDataGroupCUW(false),
                GetDataGroupPVP(false),
                GetDataGroupWUS(),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
        }
        #endregion

        #region ECO methods

        public void ECO__ITEM_SOURCE(StoreItemRef storeItemRef, EventSource eventSource)
        {
            ECO__ITEM_SOURCE(storeItemRef, eventSource, null);
        }

        /// <summary>
        /// Requires a non-null storeItemRef, because CreateContextFrom reads its item and amount.
        /// </summary>
        public void ECO__ITEM_SOURCE(StoreItemRef storeItemRef, EventSource eventSource, string sourceOverride,
            EntityRef purchaisedItemRef = null, EntityRef mainItemRef = null)
        {
            EconomyContext context = CreateContextFrom(storeItemRef, purchaisedItemRef, mainItemRef);
            ECO__ITEM_SOURCE(context, eventSource, sourceOverride);
        }

        public void ECO__ITEM_SOURCE(EconomyContext context, EventSource eventSource)
        {
            ECO__ITEM_SOURCE(context, eventSource, null);
        }

        /// <summary>
        /// The data is built before the name, and the helper clears the store item's ad-offer GUID
        /// as it reads it. The name falls back to the item id when Calculator returns no item name.
        /// The long amount is clamped: 3000000000 becomes int.MaxValue, 2147483647.
        /// </summary>
        public void ECO__ITEM_SOURCE(EconomyContext context, EventSource eventSource, string sourceOverride)
        {
            Dictionary<string, string> data = get_ECO__ITEM_SOURCE_data_and_modify_context(context);
            string name = Calculator.GetItemName(context);
            LogItemSourceEvent(string.IsNullOrEmpty(name) ? context.itemId : name,
                context.itemAmount <= int.MaxValue ? (int)context.itemAmount : int.MaxValue,
                data,
                eventSource,
                sourceOverride);
        }

        /// <summary>
        /// Fills the context from the support drone's store item, then overwrites item, category,
        /// amount, level and unique id in the merged data with fixed drone values; unique_id is the
        /// sink GUID stored under the drone's id.
        /// </summary>
        public void ECO__SUPPORT_DRONE_ITEM_SOURCE()
        {
            string droneId = Env.play.rules.gameState.Inventory.GetSupportDrone().Id;
            StoreItemRef storeItemRef = Env.play.rules.GetStoreItemOf(droneId);

            EconomyContext context = default(EconomyContext);
            context.storeItemRef = storeItemRef;
            context.purchasedItemRef = storeItemRef.item;
            context.itemId = storeItemRef.item.id;
            context.itemCategoryId = storeItemRef.Get_category_id();
            context.itemAmount = storeItemRef.Get_amount();

            Dictionary<string, string> data = get_ECO__ITEM_SOURCE_data_and_modify_context(context);
            data["item"] = "support_drone";
            data["item_category"] = "DRONE";
            data["amt"] = "1";
            data["unique_id"] = Calculator.GetSINK_GUID(droneId);
            data["item_lvl"] = "1";
            LogItemSourceEvent("support_drone", 1, data, EventSource.Game, null);
        }

        /// <summary>
        /// The category is forced to CHALLENGE whatever the store category is, and the item id
        /// comes from Calculator rather than the store item's item.
        /// </summary>
        public void ECO__CHALLENGES_ITEM_SOURCE(StoreItemRef storeItemRef, EventSource eventSource, string sourceOverride)
        {
            EconomyContext context = default(EconomyContext);
            context.storeItemRef = storeItemRef;
            context.purchasedItemRef = storeItemRef.item;
            context.itemId = Calculator.GetItemIdFromStoreItem(storeItemRef);
            context.itemCategoryId = "CHALLENGE";
            context.itemAmount = storeItemRef.Get_amount();
            ECO__ITEM_SOURCE(context, eventSource, sourceOverride);
        }

        /// <summary>
        /// Precondition: the drone-weapon inventory holds at least one entry, and the last entry is
        /// treated as the weapon just received. Example: item id "w" with last inventory index 4
        /// gives the reported id "w_4". Amount is fixed to 1 with level 1 and zero xp.
        /// </summary>
        public void ECO__ITEM_DRONE_WEAPON_SOURCE(StoreItemRef storeItemRef, EventSource eventSource, string sourceOverride)
        {
            List<SupportDroneWeaponData64> weapons = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
            int weaponIndex = weapons[weapons.Count - 1].Inventory_index;
            string id = storeItemRef.item.id + "_" + weaponIndex;

            Dictionary<string, string> data;

            EconomyContext context = default(EconomyContext);
            context.storeItemRef = storeItemRef;
            context.purchasedItemRef = storeItemRef.item;
            context.itemId = id;
            context.itemCategoryId = storeItemRef.Get_category_id();
            context.itemAmount = storeItemRef.Get_amount();

            data = get_ECO__ITEM_SOURCE_data_and_modify_context(context);
            data["item_xp"] = "0";
            data["item_lvl"] = "1";
            LogItemSourceEvent(id, 1, data, eventSource, sourceOverride);
        }

        /// <summary>
        /// Reads the ad-offer GUID stored under the store item's id; a null store item gives an
        /// empty GUID and clears nothing.
        /// </summary>
        private Dictionary<string, string> get_ECO__ITEM_SOURCE_data_and_modify_context(EconomyContext context)
        {
            Calculator.ADContext adContext;
            adContext = new Calculator.ADContext
                {
                    ad_guid = context.storeItemRef == null ? string.Empty : Calculator.GetCVAOfferGUID(context.storeItemRef.id)
                };
            // The offer GUID is cleared under the same storeItemRef.id it was read from. Each
            // key is used once.
            if (context.storeItemRef != null)
                Calculator.SetCVAOfferGUID(context.storeItemRef.id, string.Empty);
            // A non-empty GUID means this item came from a watched video, so the source name is
            // set to VIDEOADS before the context is merged into the economy data.
            if (!string.IsNullOrEmpty(adContext.ad_guid))
            {
                context.sourceName = "VIDEOADS";
            }
            // Merged as an item receipt; the GUID, when present, is added as ad_guid.
            return MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveItem);
        }

        /// <summary>
        /// Changes the given dictionary in place: the source and source_type from the EventSource
        /// mapping come first, and a non-null override then replaces only source, even when the
        /// override is an empty string.
        /// </summary>
        private void LogItemSourceEvent(string name, int value, Dictionary<string, string> context, EventSource eventSource, string sourceOverride)
        {
            UpdateContextWithSourceType(context, eventSource);
            if (sourceOverride != null)
                context["source"] = sourceOverride;
                
            LogEvent("ECO", "ITEM_SOURCE", string.Empty, name, value, Calculator.GetLastPlayedMissionLevel(), context);
        }

        /// <summary>
        /// Each value is "source,source_type" and is split at the comma. Entries written as ","
        /// give an empty source and type, which overwrite any values already in the data.
        /// </summary>
        private static Dictionary<EventSource, string> EventSources = new Dictionary<EventSource, string>
        {
            { EventSource.None, "," },
            { EventSource.IAP, "IAP,IAP" },
            { EventSource.Tutorial, "," },
            { EventSource.Game, "GAME,GAME" },
            { EventSource.Store, "STORE,STORE" },
            { EventSource.VIP, "TS,REWARD" },
            { EventSource.Bracket, "BR,REWARD" },
            { EventSource.PVP, "PVP,REWARD" },
            { EventSource.PVPBracket, "PVP_BR,REWARD" },
            { EventSource.CVA, "AD_COLONY,AD" },
            { EventSource.Craft, "FUSION,CRAFT" },
            { EventSource.MysteryBox, "MB,MB" },
            { EventSource.FbInvite, "FB_INVITE,SOCIAL" },
            { EventSource.FbLogin, "FB_LOGIN,SOCIAL" },
            { EventSource.PushNot, "PUSH,AD" },
            { EventSource.ClanWarSeason, "CW_SEASON,REWARD" },
            { EventSource.ClanWarBattle, "CW_BATTLE,REWARD" },
            { EventSource.ClanStore, "AW_STORE,STORE" },
            { EventSource.EndlessMode, "ENDLESS,REWARD" },
            { EventSource.Invasion, "INVASION,REWARD" },
            { EventSource.InvasionMilestone, "INVASION_MILESTONE,REWARD" },
            { EventSource.Conversion, "HC_CONVERSION,CONVERSION" },
            { EventSource.Cheat, "CHEAT,CHEAT" },
            { EventSource.StealVault, "," },
            { EventSource.StealSupply, "," },
            { EventSource.RateMe, "RATEME,REWARD" }
        };

        /// <summary>
        /// Sources missing from the table leave the data untouched. Example: EventSource.VIP gives
        /// "TS,REWARD", so source is "TS" and source_type is "REWARD".
        /// </summary>
        private static void UpdateContextWithSourceType(Dictionary<string, string> context, EventSource eventSource)
        {
            if (!EventSources.ContainsKey(eventSource))
                return;

            string[] sourceNameAndType = EventSources[eventSource].Split(',');
            context["source"] = sourceNameAndType[0];
            context["source_type"] = sourceNameAndType[1];
        }

        /// <summary>
        /// Compared with CurrencyRef.id to pick custom event names, and used as Calculator keys for
        /// the ad-conversion GUID in AD__AD_CONVERSION.
        /// </summary>
        private const string HC_CURRENCY_REF_ID = "hc";
        private const string TC_CURRENCY_REF_ID = "tc";

        /// <summary>
        /// The source name is the enum's name. The ad-offer GUID is read under currency.ToString()
        /// and cleared straight away, so one stored GUID tags at most one acquisition. A store
        /// item, when given, adds the item id and category.
        /// </summary>
        public void ECO__CURRENCY_ACQUIRED(long amount, string currencyId, EventSource source,
            StoreItemRef storeItemRef, string sourceOverride = null)
        {
            CurrencyRef currency = Env.play.reference.Get<CurrencyRef>(currencyId);
            EconomyContext economyContext = default(EconomyContext);
            economyContext.currencyAmount = amount;
            economyContext.currencyType = currency;
            economyContext.currencySource = source;
            economyContext.sourceName = source.ToString();
            if (storeItemRef != null)
            {
                economyContext.itemId = Calculator.GetItemIdFromStoreItem(storeItemRef);
                economyContext.itemCategoryId = GetItemCategoryByStoreItemRef(storeItemRef);
            }
            Calculator.ADContext adContext = default(Calculator.ADContext);
            adContext.ad_guid = Calculator.GetCVAOfferGUID(currency.ToString());
            Calculator.SetCVAOfferGUID(currency.ToString(), string.Empty);
            ECO__CURRENCY_ACQUIRED(currency.id, economyContext, adContext, sourceOverride);
        }

        /// <summary>
        /// The event's st2 is the currency's analytics key plus "_SOURCE" and its name is a custom
        /// label when one exists. Example: a currency with id "hc" and key K earned through IAP
        /// logs st2 K_SOURCE with name IAP; earned through the store it has no custom label, so the
        /// name is K_SOURCE as well.
        /// </summary>
        private void ECO__CURRENCY_ACQUIRED(string currencyId, EconomyContext economyContext, 
            Calculator.ADContext adContext, string sourceOverride)
        {
            CurrencyRef currency = Env.play.reference.Get<CurrencyRef>(currencyId);
            Dictionary<string, string> data = MergeDataForEconomyEvents(adContext, economyContext, EconomyTransaction.ReceiveCurrency);
            UpdateContextWithSourceType(data, economyContext.currencySource);
            if (sourceOverride != null)
                data["source"] = sourceOverride;

            string name = currency.analyticsSourceKey + "_SOURCE";

            // Falls back to the generic st2 name when no custom label applies.
            string customName = GetCurrencyAcquiredEventName(currency, economyContext.currencySource);
            if (customName == null)
                customName = name;

            LogEvent("ECO", name, string.Empty,
                customName,
                economyContext.currencyAmount <= int.MaxValue ? (int)economyContext.currencyAmount : int.MaxValue,
                Calculator.GetLastPlayedMissionLevel(),
                data
            );
        }

        /// <summary>
        /// Only the hc and tc currency ids have custom labels; any other currency returns null.
        /// </summary>
        private static string GetCurrencyAcquiredEventName(CurrencyRef currency, EventSource eventSource)
        {
            string currencyAcquiredEventName = null;
            if (currency.id == HC_CURRENCY_REF_ID) {
                currencyAcquiredEventName = GetHCAcquiredEventName(eventSource);
            }
            else if (currency.id == TC_CURRENCY_REF_ID) {
                currencyAcquiredEventName = GetTCAcquiredEventName(eventSource);
            }
            return currencyAcquiredEventName;
        }

        /// <summary>
        /// Sources other than the four listed return null, so the caller uses the generic name.
        /// </summary>
        private static string GetHCAcquiredEventName(EventSource eventSource) {
            string eventName = null;
            switch (eventSource)
            {
                case EventSource.IAP:
                    eventName = "IAP";
                    break;
                case EventSource.Cheat:
                    eventName = "CHEAT";
                    break;
                case EventSource.CVA:
                    eventName = "VIDEO";
                    break;
                case EventSource.Game:
                    eventName = "GAME";
                    break;
            }
            return eventName;
        }

        /// <summary>
        /// Only the two steal sources have labels here; all other sources return null.
        /// </summary>
        private static string GetTCAcquiredEventName(EventSource eventSource) {
            string eventName = null;
            switch (eventSource)
            {
                case EventSource.StealVault:
                    eventName = "STEAL_VAULT";
                    break;
                case EventSource.StealSupply:
                    eventName = "STEAL_SUPPLY";
                    break;
            }
            return eventName;
        }

        /// <summary>
        /// Silently skipped when the contributed id is not in reference data. The reported item id
        /// carries the inventory index, for example id "w" and index 2 give "w_2", under category
        /// ALLIANCE.
        /// </summary>
        public void ECO__SINK_DRONE_WEAPON_CONTRIBUTION(ClanContributionDroneWeaponData contribItem)
        {
            EntityRef itemRef = Env.play.reference.Get<EntityRef>(contribItem.id);
            if (itemRef == null)
                return;

            EconomyContext context = default(EconomyContext);
            context.itemId = contribItem.id + "_" + contribItem.inventoryIndex;
            context.itemAmount = contribItem.count;
            context.itemCategoryId = "ALLIANCE";
            context.sourceName = "CONTR";

            LogEvent("ECO", "ITEM_SINK", string.Empty,
                context.itemId,
                context.itemAmount <= int.MaxValue ? (int)context.itemAmount : int.MaxValue,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem));
        }

        /// <summary>
        /// The clan and endless sinks below share one pattern: a fixed item id and category label
        /// the purpose of the spend, and ECO__CURRENCY_SINK_WITH_CONTEXT builds and logs the event.
        /// </summary>
        public void ECO__CURRENCY_SINK_CONTRIBUTION(long amount, string currencyId)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            context.itemId = "CONTR";
            context.itemCategoryId = "ALLIANCE";
            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);
        }

        public void ECO__CURRENCY_SINK_TO_RESET_DAILY_CONTRIBUTION_LIMIT(long amount, string currencyId)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            context.itemId = "RESET_CONTR";
            context.itemCategoryId = "ALLIANCE";
            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);
        }

        public void ECO__CURRENCY_SINK_TO_CREATE_CLAN(long amount, string currencyId)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            context.itemId = "CREATE";
            context.itemCategoryId = "ALLIANCE";
            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);
        }

        public void ECO__CURRENCY_SINK_TO_CHANGE_NICKNAME(long amount, string currencyId)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            context.itemId = "NICKNAME";
            context.itemCategoryId = "PLAYER";
            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);
        }

        public void ECO__CURRENCY_SINK_TO_SEND_PUSH(long amount, string currencyId)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            context.itemId = "SEND_PUSH_NOTIFICATION";
            context.itemCategoryId = "ALLIANCE";
            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);
        }

        /// <summary>
        /// Price and currency come from the active invasion bot. Any exception is reported as
        /// handled instead of propagating, so a failed lookup drops this event without breaking the
        /// caller.
        /// </summary>
        public void ECO__CURRENCY_SINK_TO_FIND_INVADER()
        {
            try
            {
                const string itemId = "INVADER";
                const string categoryId = "CHALLENGE";
                InvasionBotRef botId = Env.play.rules.GetInvasionRules().GetActiveInvasionBotRef();
                int amount = Env.play.invasion.GetInvasionMissionStartPrice(botId);
                CurrencyRef currency = Env.play.reference.Get<CurrencyRef>(Env.play.invasion.GetInvasionMissionStartCurrency(botId));
                EconomyContext economyContext = default(EconomyContext);
                economyContext.currencyAmount = amount;
                economyContext.currencyType = currency;
                economyContext.itemId = itemId;
                economyContext.itemCategoryId = categoryId;
                ECO__CURRENCY_SINK_WITH_CONTEXT(currency.id, economyContext);
            }
            catch (Exception e)
            {
                Crittercism.LogHandledException(e);
            }
        }

        public void ECO__CURRENCY_SINK_TO_RESTORE_ENDLESS_MODE(long amount, string currencyId)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            context.itemId = "RESET_TIMERS";
            context.itemCategoryId = "ENDLESS";
            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);
        }

        /// <summary>
        /// The ticket's id becomes the item id, so each ticket type is reported as its own sink
        /// item.
        /// </summary>
        public void ECO__CURRENCY_SINK_TO_BUY_ENDLESS_MODE_TICKET(TicketRef ticket, long amount, string currencyId)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            context.itemId = ticket.id;
            context.itemCategoryId = "ENDLESS";
            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);
        }

        /// <summary>
        /// Free spends during the tutorial are not logged. With a store item, a new sink GUID is
        /// created for the item id and, for item packs, stored under every contained item's id so
        /// their later events share it. Calculator is told about the purchase before the sink event
        /// is built.
        /// </summary>
        public void ECO__CURRENCY_SINK(long amount, string currencyId, StoreItemRef storeItemRef,
            EntityRef purchaisedItem = null, EntityRef mainItem = null, EventSource eventSource = EventSource.None)
        {
            if (TutorialProps.InProgress && amount == 0)
                return;

            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext economyContext = default(EconomyContext);
            economyContext.currencyAmount = amount;
            economyContext.currencyType = currencyRef;
            economyContext.currencySource = eventSource;
            if (storeItemRef != null)
            {
                economyContext.storeItemRef = storeItemRef;
                // An explicitly purchased item takes priority over the store item's item, both for
                // the reference and for the reported item id.
                economyContext.purchasedItemRef = purchaisedItem == null ? storeItemRef.item : purchaisedItem;
                economyContext.mainItemRef = mainItem;
                economyContext.itemId = purchaisedItem == null ? Calculator.GetItemIdFromStoreItem(storeItemRef) : purchaisedItem.id;
                economyContext.itemCategoryId = GetItemCategoryByStoreItemRef(storeItemRef);
                economyContext.itemAmount = storeItemRef.Get_amount();
                economyContext.sourceName = storeItemRef.item.id;
                // Created under the reported item id; the pack loop below copies the same GUID to
                // each inner item.
                string sinkGuid = Calculator.CreateSINK_GUID(economyContext.itemId);
                if (storeItemRef is ItemPackRef)
                {
                    foreach (StoreItemRef packItem in (storeItemRef as ItemPackRef).storeItems)
                    {
                        Calculator.SetSINK_GUID(packItem.item.id, sinkGuid);
                    }
                }
            }

            if (storeItemRef != null)
            {
                Calculator.OnItemBought(storeItemRef, currencyRef, amount);
            }

            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, economyContext);
        }

        /// <summary>
        /// st2 is the currency's analytics key plus "_SINK", st3 is Calculator's payer string, and
        /// the name is the item name when Calculator gives one, else the st2 value. The amount is
        /// clamped to int.MaxValue.
        /// </summary>
        public void ECO__CURRENCY_SINK_WITH_CONTEXT(string currencyId, EconomyContext context)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            string customName = Calculator.GetItemName(context);
            string name = currencyRef.analyticsSourceKey + "_SINK";

            LogEvent("ECO", name, Calculator.GetPayersString(), string.IsNullOrEmpty(customName) ? name : customName,
                context.currencyAmount <= int.MaxValue ? (int)context.currencyAmount : int.MaxValue,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
        }

        public void ECO__CURRENCY_SINK(long amount, string currency, SINK_REASON reason)
        {
            ECO__CURRENCY_SINK(amount, currency, reason, null);
        }

        /// <summary>
        /// Unlike the store-item overload, this one neither creates sink GUIDs nor notifies
        /// Calculator of a purchase, and the reason's enum name becomes the event name.
        /// </summary>
        public void ECO__CURRENCY_SINK(long amount, string currencyId, SINK_REASON reason, StoreItemRef storeItemRef)
        {
            if (TutorialProps.InProgress && amount == 0)
                return;

            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            EconomyContext economyContext = default(EconomyContext);
            economyContext.currencyAmount = amount;
            economyContext.currencyType = currencyRef;

            if (storeItemRef != null)
            {
                economyContext.itemId = Calculator.GetItemIdFromStoreItem(storeItemRef);
                economyContext.itemCategoryId = GetItemCategoryByStoreItemRef(storeItemRef);
            }

            string name = currencyRef.analyticsSourceKey + "_SINK";
            LogEvent("ECO", name, Calculator.GetPayersString(), reason.ToString(),
                economyContext.currencyAmount <= int.MaxValue ? (int)economyContext.currencyAmount : int.MaxValue,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForEconomyEvents(null, economyContext, EconomyTransaction.SpendCurrency));
        }

        /// <summary>
        /// Requires a non-null storeItemRef. The purchased item defaults to the store item's item,
        /// and the item id comes from the purchased ref when one is given, otherwise from
        /// Calculator.
        /// </summary>
        public EconomyContext CreateContextFrom(StoreItemRef storeItemRef, EntityRef purchaisedItemRef = null,
            EntityRef mainItemRef = null)
        {
            return new EconomyContext
            {
                storeItemRef = storeItemRef,
                purchasedItemRef = purchaisedItemRef ?? storeItemRef.item,
                mainItemRef = mainItemRef,
                itemId = purchaisedItemRef == null ? Calculator.GetItemIdFromStoreItem(storeItemRef) : purchaisedItemRef.id,
                itemCategoryId = GetItemCategoryByStoreItemRef(storeItemRef),
                itemAmount = storeItemRef.Get_amount()
            };
        }

        /// <summary>
        /// A type listed in _categoriesSpecialAnalyticNames overrides the store category id;
        /// everything else keeps the store's own category.
        /// </summary>
        private string GetItemCategoryByStoreItemRef(StoreItemRef storeItemRef)
        {
            Type type = storeItemRef.item.GetType();
            if (_categoriesSpecialAnalyticNames.ContainsKey(type))
                return _categoriesSpecialAnalyticNames[type];

            return storeItemRef.Get_category_id();
        }

        /// <summary>
        /// Handles only support drones and their weapons and logs three kinds of events sharing one
        /// sink GUID: a currency sink for the fuse price, one ITEM_SINK per consumed item, and one
        /// ITEM_SOURCE for the upgraded item. A drone is reported as "support_drone_up"; a weapon
        /// "w" at index 2 becomes "w_2_up" with its store category.
        /// </summary>
        public void ECO__FuseItem(EntityRef itemForFuse, int inventoryIndex, List<FuseItemData> fusedItems, string currencyId)
        {
            if (!(itemForFuse is SupportDroneRef || itemForFuse is SupportDroneWeaponRef))
                return;

            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);
            StoreItemRef storeItemForFused = Env.play.GetStoreItemFor(itemForFuse);

            string itemId = "support_drone_up";
            string itemCategoryId = "DRONE";
            if (itemForFuse is SupportDroneWeaponRef)
            {
                itemId = itemForFuse.id + "_" + inventoryIndex + "_up";
                itemCategoryId = storeItemForFused.Get_category_id();
            }

            // The currency amount is the price the rules compute for this level-up with this set
            // of consumed items.
            long amount = Env.play.rules.GetItemsFusePriceForLevelUp(itemForFuse, inventoryIndex, fusedItems, 
                currencyRef.id);
            string guid = Calculator.CreateSINK_GUID(itemId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = amount;
            context.currencyType = currencyRef;
            // Item fields and the sink GUID are set only when the fused item has a store item.
            if (storeItemForFused != null)
            {
                context.purchasedItemRef = storeItemForFused.item;
                context.storeItemRef = storeItemForFused;
                context.itemId = itemId;
                context.itemCategoryId = itemCategoryId;
                context.itemAmount = 1;
                context.sourceName = itemId;
                Calculator.SetSINK_GUID(itemId, guid);
            }

            if (storeItemForFused != null)
            {
                Calculator.OnItemBought(storeItemForFused, context.currencyType, amount);
            }

            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);

            // Totals the fuse xp of all consumed items for the source event's fuse_xp.
            long addedItemsSumXP = 0;
            if (fusedItems != null)
            {
                foreach (FuseItemData item in fusedItems)
                {
                    EntityRef entityRef = Env.play.reference.Get<EntityRef>(item.id);
                    StoreItemRef storeRef = Env.play.GetStoreItemFor(entityRef);
                    // The consumed item's own id, with the inventory index appended for drone
                    // weapons, is reported as the source, while the sink's item id stays the
                    // upgraded item's id.
                    string name = entityRef.id + (entityRef is SupportDroneWeaponRef ? "_" + item.inventoryIndex : string.Empty);

                    EconomyContext contextToFuse = default(EconomyContext);
                    contextToFuse.purchasedItemRef = storeRef.item;
                    contextToFuse.storeItemRef = storeRef;
                    contextToFuse.itemId = itemId;
                    contextToFuse.itemAmount = item.count;
                    contextToFuse.itemCategoryId = itemCategoryId;
                    contextToFuse.sourceName = name;
                    Calculator.SetSINK_GUID(contextToFuse.itemId, guid);
                    Dictionary<string, string> data =
                        MergeDataForEconomyEvents(null, contextToFuse, EconomyTransaction.SpendItem);
                    data["source"] = name;
                    // Uses the store category when a store item exists, otherwise the reference's
                    // type name.
                    data["source_type"] = storeRef == null ? entityRef.typeName : storeRef.category_id;
                    long xp = Env.play.rules.GetItemFuseXp(itemForFuse, entityRef, item.inventoryIndex);
                    int level = 1;
                    long fromLevelXp = 0;
                    bool isWeapon = entityRef is SupportDroneWeaponRef;
                    // Only weapons get an xp and level; other consumed items send empty strings
                    // for item_xp and item_lvl.
                    if (isWeapon)
                    {
                        SupportDroneWeaponLevelRef weaponLevelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(entityRef, item.inventoryIndex);
                        fromLevelXp = Env.play.rules.GetUpgradableLevelItemXP(entityRef, item.inventoryIndex);
                        level = weaponLevelRef.level;
                    }
                    data["fuse_xp"] = xp.ToString();
                    data["item_xp"] = isWeapon ? fromLevelXp.ToString() : string.Empty;
                    data["item_lvl"] = isWeapon ? level.ToString() : string.Empty;
                    addedItemsSumXP += xp;
                    LogEvent("ECO", "ITEM_SINK", string.Empty,
                        contextToFuse.itemId,
                        contextToFuse.itemAmount <= int.MaxValue ? (int)contextToFuse.itemAmount : int.MaxValue,
                        Calculator.GetLastPlayedMissionLevel(),
                        data
                    );
                }
            }

            // Describes the upgraded item as one unit produced by fusion, re-linked to the same
            // sink GUID.
            EconomyContext contextSource = default(EconomyContext);
            contextSource.purchasedItemRef = storeItemForFused.item;
            contextSource.storeItemRef = storeItemForFused;
            contextSource.itemId = itemId;
            contextSource.itemAmount = 1;
            contextSource.itemCategoryId = itemCategoryId;
            contextSource.sourceName = "FUSION";
            Calculator.SetSINK_GUID(contextSource.itemId, guid);

            int levelMax = 1;
            long xpMax = 0;
            // The fused item's current xp gives both item_xp and, via the rules, the reported
            // level.
            long droneXP = Env.play.rules.GetUpgradableLevelItemXP(itemForFuse, inventoryIndex);

            if (itemForFuse is SupportDroneWeaponRef)
            {
                SupportDroneWeaponLevelRef weaponLevelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(itemForFuse, droneXP);
                levelMax = weaponLevelRef.level;
                xpMax = Env.play.GetDroneWeaponLevelMax((SupportDroneWeaponRef)itemForFuse).xp_req;
            }
            else if (itemForFuse is SupportDroneRef)
            {
                SupportDroneLevelRef droneLevelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(itemForFuse, droneXP);
                levelMax = droneLevelRef.level;
                xpMax = Env.play.GetDroneLevelMax().xp_req;
            }

            // Caps the reported gain at what the max level allows. Example: max xp 1000, current
            // 900 and 300 gained are reported as 100.
            if (addedItemsSumXP + droneXP > xpMax)
                addedItemsSumXP = xpMax - droneXP;

            // Built through the source helper, which may tag an ad GUID, and then overwritten with
            // the fusion-specific keys.
            Dictionary<string, string> dataSource = get_ECO__ITEM_SOURCE_data_and_modify_context(contextSource);
            dataSource["item"] = itemId;
            dataSource["item_category"] = itemCategoryId;
            dataSource["source"] = "FUSION";
            dataSource["source_type"] = "CRAFT";
            dataSource["fuse_xp"] = addedItemsSumXP.ToString();
            dataSource["item_xp"] = droneXP.ToString();
            dataSource["item_lvl"] = levelMax.ToString();
            LogEvent("ECO", "ITEM_SOURCE", string.Empty,
                itemId,
                1,
                Calculator.GetLastPlayedMissionLevel(),
                dataSource);
        }

        /// <summary>
        /// When customData is given it replaces the merged data entirely, so the caller must supply
        /// every key it wants sent.
        /// </summary>
        public void ECO__ITEM_SINK(EconomyContext context, Dictionary<string, string> customData = null)
        {
            string name = Calculator.GetItemName(context);
            LogEvent("ECO", "ITEM_SINK", string.Empty, string.IsNullOrEmpty(name) ? context.itemId : name,
                context.itemAmount <= int.MaxValue ? (int)context.itemAmount : int.MaxValue,
                Calculator.GetLastPlayedMissionLevel(),
                customData ?? MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem));
        }

        /// <summary>
        /// For a store item, its item id and store category are used; for any other ref, its id and
        /// its type name with TrimEnd removing every trailing character in the set R, e, f, so
        /// "TrapRef" gives "Trap".
        /// </summary>
        public void ECO__ITEM_RECOMMENDED(string offerName, EntityRef itemRef)
        {
            string itemId = string.Empty;
            string category = string.Empty;
            if (itemRef is StoreItemRef)
            {
                StoreItemRef storeItemRef = itemRef as StoreItemRef;
                itemId = storeItemRef.item.id;
                category = storeItemRef.Get_category_id();
            }
            else
            {
                itemId = itemRef.id;
                category = itemRef.typeName.TrimEnd("Ref".ToCharArray());
            }

            EconomyContext economyContext = default(EconomyContext);
            economyContext.itemId = itemId;
            economyContext.itemCategoryId = category;
            LogEvent("ECO", "ITEM_RECOMMENDED", string.Empty, offerName, null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForEconomyEvents(null, economyContext, EconomyTransaction.ReceiveItem));
        }

        /// <summary>
        /// The offer name is the event name; item id and category follow the same rules as sink
        /// events.
        /// </summary>
        public void ECO__ITEM_RECOMMENDED_CLICKED(string offerName, StoreItemRef storeItemRef)
        {
            EconomyContext economyContext = default(EconomyContext);
            economyContext.itemId = Calculator.GetItemIdFromStoreItem(storeItemRef);
            economyContext.itemCategoryId = GetItemCategoryByStoreItemRef(storeItemRef);
            LogEvent("ECO", "ITEM_RECOMMENDED_CLICKED", string.Empty, offerName, null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForEconomyEvents(null, economyContext, EconomyTransaction.ReceiveItem));
        }

        /// <summary>
        /// Groups are listed from highest to lowest priority under Merge. Afterwards the source
        /// mapping, the ad GUID and, for conversions, the balance adjustment overwrite the merged
        /// values.
        /// </summary>
        private Dictionary<string, string> MergeDataForEconomyEvents(Calculator.ADContext? adContext, EconomyContext context,
            EconomyTransaction transaction)
        {
            Dictionary<string, string> data = Merge(
                GetDataGroupPLST(false),
                GetDataGroupAB(),
                GetDataGroupNAV(),
                GetDataGroupDL(),
                GetDataGroupECO(context, transaction, true),
                GetDataGroupCPLST(false),
                GetDataGroupCUW(false),
                GetDataGroupPVP(false),
                GetDataGroupWUS(),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
            UpdateContextWithSourceType(data, context.currencySource);

            // ad_guid is added only for a non-empty GUID, so events without an ad origin carry no
            // such key.
            if (adContext != null && adContext.HasValue)
            {
                Calculator.ADContext tmpAdContext = adContext.Value;
                if (!string.IsNullOrEmpty(tmpAdContext.ad_guid))
                {
                    data["ad_guid"] = adContext.Value.ad_guid;
                }
            }

            // For conversions the currency's balance field is increased by the converted amount.
            // Example: a balance of "120" and an amount of 30 give "150"; a missing or unparsable
            // balance counts as 0, giving "30".
            if (context.currencySource == EventSource.Conversion)
            {
                String key = string.IsNullOrEmpty(context.currencyType.analyticsBalanceKey)
                    ? context.currencyType.id
                    : context.currencyType.analyticsBalanceKey;
                String result;
                data.TryGetValue(key, out result);

                long tmp;
                long.TryParse(result, out tmp);
                tmp += context.currencyAmount;
                result = tmp.ToString();
                data[key] = result;
            }

            return data;
        }
        #endregion

        #region PROG methods

        /// <summary>
        /// Navigation is set to gameplay and Calculator's gameplay start is recorded before the
        /// event's data is gathered.
        /// </summary>
        public void PROG__MISSION_STARTED()
        {
            NAV__NAVIGATION("gameplay");
            Calculator.OnGameplayStarted();
            LogEvent("PROG", "MISSION_STARTED", string.Empty, "MISSION_STARTED", null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForProgressionEvents(false));
        }

        /// <summary>
        /// PVP starts also record the PVP start, and the level sent is the constant 200 instead of
        /// the last mission level.
        /// </summary>
        public void PROG__MISSION_STARTED__PVP(int opponentVP)
        {
            NAV__NAVIGATION("gameplay");
            Calculator.OnPVPStarted();
            Calculator.OnGameplayStarted();
            LogEvent("PROG", "MISSION_STARTED", "PVP", "MISSION_STARTED", null, 
                200,
                MergePVPDataForProgressionEvents(false));
        }

        /// <summary>
        /// Navigation is set back to menu first. A win logs MISSION_COMPLETED; a loss logs
        /// MISSION_FAILED with Calculator's fail reason as both st3 and name. PVP uses the constant
        /// level 200 and the PVP data merge.
        /// </summary>
        public void PROG__MISSION_ENDED(bool win, bool pvp)
        {
            string locationName = !pvp ? string.Empty : "PVP";
            
            NAV__NAVIGATION("menu");
            
            if(win)
            {
                LogEvent("PROG", "MISSION_COMPLETED", locationName, "MISSION_COMPLETED", null, 
                    !pvp ? Calculator.GetLastPlayedMissionLevel() : 200,
                    !pvp ? MergeDataForProgressionEvents(true) : MergePVPDataForProgressionEvents(true));
            }
            else
            {
                LogEvent("PROG", "MISSION_FAILED", Calculator.FailReason(), Calculator.FailReason(), null, 
                    !pvp ? Calculator.GetLastPlayedMissionLevel() : 200,
                    !pvp ? MergeDataForProgressionEvents(true) : MergePVPDataForProgressionEvents(true));
            }
        }

        /// <summary>
        /// The new level goes in the level field, with st3 PLAYER to tell it apart from the
        /// alliance event.
        /// </summary>
        public void PROG__LEVEL_UP(int newLevel)
        {
            LogEvent("PROG", "LEVEL_UP", "PLAYER", "LEVEL_UP", null, newLevel, 
                MergeFullDataForProgressionEvents(false));
        }

        public void PROG__ALLIANCE_LEVEL_UP(int newLevel)
        {
            LogEvent("PROG", "LEVEL_UP", "ALLIANCE", "LEVEL_UP", null, newLevel, 
                MergeFullDataForProgressionEvents(false));
        }

        /// <summary>
        /// The revenge flag is stored in Calculator before the data is merged.
        /// </summary>
        public void PROG__MATCH_MAKING(bool revenge)
        {
            Calculator.SetRevenge(revenge);

            LogEvent("PROG", "MATCH_MAKING", string.Empty, "MATCH_MAKING", null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeFullPVPDataForProgressionEvents(false));
        }

        /// <summary>
        /// The reason's enum name goes in st3 and the name is empty.
        /// </summary>
        public void PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason reason)
        {
            LogEvent("PROG", "MATCH_MAKING_FAIL", reason.ToString(), string.Empty, null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeFullPVPDataForProgressionEvents(false));
        }

        /// <summary>
        /// The floor reached is the event value and the level is left empty.
        /// </summary>
        public void PROG__ENDL_SYNC(int floor_reached)
        {
            LogEvent("PROG", "ENDL_SYNC", string.Empty, "ENDL_SYNC", floor_reached, null, 
                MergeFullDataForProgressionEvents(false));
        }

        /// <summary>
        /// Both non-PVP progression merges list the same groups in the same order; full_cpst
        /// selects the full form of the CPLST group only.
        /// </summary>
        private Dictionary<string, string> MergeDataForProgressionEvents(bool full_cpst)
        {
            return Merge(
                GetDataGroupPLST(true), // FULL
                GetDataGroupAB(),
                GetDataGroupNAV(), //GOT
                GetDataGroupDL(),
                GetDataGroupCPLST(full_cpst),
                GetDataGroupCUW(true), //GOT
                GetDataGroupPVP(false),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
        }


        private Dictionary<string, string> MergeFullDataForProgressionEvents(bool full_cpst)
        {
            return Merge(
                GetDataGroupPLST(true), // FULL
                GetDataGroupAB(),
                GetDataGroupNAV(), //GOT
                GetDataGroupDL(),
                GetDataGroupCPLST(full_cpst),
                GetDataGroupCUW(true), //GOT
                GetDataGroupPVP(false),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
        }

        /// <summary>
        /// Same as the non-PVP merge but with the PVP group in full form.
        /// </summary>
        private Dictionary<string, string> MergePVPDataForProgressionEvents(bool full_cpst)
        {
            return Merge(
                GetDataGroupPLST(true),
                GetDataGroupAB(),
                GetDataGroupNAV(), //GOT
                GetDataGroupDL(),
                GetDataGroupCPLST(full_cpst),
                GetDataGroupCUW(true), //GOT
                GetDataGroupPVP(true),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
        }

        /// <summary>
        /// Ignores full_cpst and always uses the full CPLST group, and also adds the WUS group.
        /// </summary>
        private Dictionary<string, string> MergeFullPVPDataForProgressionEvents(bool full_cpst)
        {
            return Merge(
                GetDataGroupPLST(true), // FULL
                GetDataGroupAB(),
                GetDataGroupNAV(), //GOT
                GetDataGroupDL(),
                GetDataGroupCPLST(true),
                GetDataGroupCUW(true), //GOT
                GetDataGroupPVP(true),
                GetDataGroupWUS(),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
        }
        #endregion

        #region CUSTOM methods
        /// <summary>
        /// The reward inherits the box's sink GUID, so the reward's later events link back to the
        /// box, and Calculator records which box gave which reward.
        /// </summary>
        public void CUSTOM__DROP_CONTENT(string box_item_id, string reward_item_id)
        {
            Calculator.SetSINK_GUID(reward_item_id, Calculator.GetSINK_GUID(box_item_id));
            Calculator.SetMBox(box_item_id, reward_item_id);
            LogEvent("CUSTOM", "DROP_CONTENT", "CONTENT_TYPE", box_item_id, null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForCustomEvents());
        }

        /// <summary>
        /// Precondition: the box has at least one item, since First() throws on an empty list; only
        /// the first item's store item is recorded.
        /// </summary>
        public void CUSTOM__MBOX_CONTENT(string box_item_id)
        {
            MysteryBoxRef boxRef = Env.play.reference.Get<MysteryBoxRef>(box_item_id);
            StoreItemRef rewardStoreItemRef = Env.play.reference.Get<StoreItemRef>(boxRef.items.First().storeItemId);
            Calculator.SetMBox(box_item_id, rewardStoreItemRef.id);
            LogEvent("CUSTOM", "MBOX_CONTENT", "MBOX_TYPE", box_item_id, null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForCustomEvents());
        }

        /// <summary>
        /// The only merge that includes the mystery-box group, placed just before AW.
        /// </summary>
        private Dictionary<string, string> MergeDataForCustomEvents()
        {
            return Merge(
                GetDataGroupPLST(false), // GOT
                GetDataGroupAB(), // GOT
                GetDataGroupNAV(), // GOT
                GetDataGroupDL(),
                GetDataGroupCPLST(false),
                GetDataGroupCUW(false),
                GetDataGroupPVP(false),
                GetDataGroupWUS(),
                GetDataGroupSOC(),
                GetDataGroupMB(),
                GetDataGroupAW()
            );
        }
        #endregion

        #region APP methods

        public void APP__TDB()
        {
            LogEvent("APP", "TDB", "TDB", "TDB", null, Calculator.GetLastPlayedMissionLevel(), GetDataGroupPLST(false));
        }

        public void APP__AB_TEST()
        {
            LogEvent("APP", "AB_TEST", string.Empty, "test_name", null, null, GetDataGroupAB());
        }

        /// <summary>
        /// Sent only once rules are loaded, and with a smaller group set than the other events.
        /// </summary>
        public void APP__GAME_PLAYER_INFO()
        {
            if (Env.play.rules != null)
                LogEvent("APP", "GAME_PLAYER_INFO", string.Empty, "GAME_PLAYER_INFO", null,
                    Calculator.GetLastPlayedMissionLevel(),
                    Merge(
                        GetDataGroupPLST(false),
                        GetDataGroupAB(),
                        GetDataGroupNAV(),
                        GetDataGroupDL(),
                        GetDataGroupCPLST(false),
                        GetDataGroupCUW(false),
                        GetDataGroupPVP(false)
                        )
                    );
        }

        /// <summary>
        /// These two events carry an empty data map, so no data groups are attached.
        /// </summary>
        public void APP__MAINTENANCE()
        {
            LogEvent("APP", "MAINTENANCE", string.Empty, string.Empty, null, null, new Dictionary<string, string>());
        }

        public void APP__NETWORK_ERROR(string errorCode)
        {
            LogEvent("APP", "NETWORK_ERROR", string.Empty, errorCode, null, null, new Dictionary<string, string>());
        }
        #endregion

        #region AD methods

        /// <summary>
        /// Starts a new video ad flow: the offer is remembered and a fresh GUID shared by the
        /// following click and display events is created. A null offer leaves type and campaign
        /// empty, and the name becomes "CVA_OFFER_NONE".
        /// </summary>
        public void AD__AD_WINDOW(CVAOfferRef offer)
        {
            _currentCVAOffer = offer;
            _videoAdsGUID = Analytics.Calculator.GetRandomGUID();
            Analytics.Calculator.ADContext adContext;
            adContext = new Analytics.Calculator.ADContext()
            {
                ad_type = offer == null ? string.Empty : GetCVAType(offer),
                campaign_id = offer == null ? string.Empty : AD_Partners.ADCOLONY.ToString(),
                conversion_award = string.Empty,
                conversion_revenue = string.Empty,
                freq_cap = string.Empty,
                ad_guid = _videoAdsGUID
            };
            LogEvent("AD", "AD_WINDOW", "VIDEO", GetCVAType(_currentCVAOffer), null, 
                Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(adContext));
        }

        /// <summary>
        /// Ends the video flow without logging anything.
        /// </summary>
        public void Clear_CVA_AD()
        {
            _videoAdsGUID = string.Empty;
            _currentCVAOffer = null;
        }


        /// <summary>
        /// A click outside a window flow: any remembered offer is dropped and a new GUID is started
        /// for this partner and ad type.
        /// </summary>
        public void AD__AD_CLICKED(Analytics.AD_Partners partner, string adType)
        {
            _currentCVAOffer = null;
            _videoAdsGUID = Analytics.Calculator.GetRandomGUID();
            Analytics.Calculator.ADContext adContext;
            adContext = new Analytics.Calculator.ADContext()
            {
                ad_type = adType,
                campaign_id = partner.ToString(),
                conversion_award = string.Empty,
                conversion_revenue = string.Empty,
                freq_cap = string.Empty,
                ad_guid = _videoAdsGUID
            };
            LogEvent("AD", "AD_CLICKED", "VIDEO", "AD_CLICKED", null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForADEvents(adContext));
        }

        /// <summary>
        /// A click inside the current window flow, reusing the offer and GUID set by AD__AD_WINDOW.
        /// </summary>
        public void AD__AD_CLICKED()
        {
            Analytics.Calculator.ADContext adContext;
            adContext = new Analytics.Calculator.ADContext()
            {
                ad_type = GetCVAType(_currentCVAOffer),
                campaign_id = AD_Partners.ADCOLONY.ToString(),
                conversion_award = string.Empty,
                conversion_revenue = string.Empty,
                freq_cap = string.Empty,
                ad_guid = _videoAdsGUID
            };
            LogEvent("AD", "AD_CLICKED", "VIDEO", "AD_CLICKED", null, Calculator.GetLastPlayedMissionLevel(),
                MergeDataForADEvents(adContext));
        }

        /// <summary>
        /// A remembered offer's type replaces the caller's ad type. The GUID is registered for the
        /// later conversion before the display is logged.
        /// </summary>
        public void AD__AD_DISPLAY(AD_Partners partner, string adType)
        {
            string ad_type = adType;
            if (_currentCVAOffer != null)
            {
                ad_type = GetCVAType(_currentCVAOffer);
            }
            Analytics.Calculator.ADContext adContext = new Analytics.Calculator.ADContext()
            {
                ad_type = ad_type,
                campaign_id = partner.ToString(),
                conversion_award = string.Empty,
                conversion_revenue = string.Empty,
                freq_cap = string.Empty,
                ad_guid = _videoAdsGUID
            };
            RegisterStartWatchingVideo(partner);
            LogEvent("AD", "AD_DISPLAY", "VIDEO", ad_type, null, Calculator.GetLastPlayedMissionLevel(),
                MergeDataForADEvents(adContext));
        }

        /// <summary>
        /// With an offer, the GUID is stored under the offer's type string, which
        /// AD__AD_CONVERSION(offer) reads back; without one, partner and GUID are appended to the
        /// watched list that AD__AD_CONVERSION(int) consumes.
        /// </summary>
        private void RegisterStartWatchingVideo(AD_Partners partner)
        {
            if (_currentCVAOffer != null)
            {
                Analytics.Calculator.SetCVAOfferGUID(GetCVAType(_currentCVAOffer), _videoAdsGUID);
            }
            else
            {
                Analytics.Calculator.AddWatchingVideo(partner, _videoAdsGUID);
            }
        }

        /// <summary>
        /// Clears the video flow; GUIDs already handed to Calculator are kept there.
        /// </summary>
        public void RegisterEndWatchingVideo()
        {
            _videoAdsGUID = string.Empty;
            _currentCVAOffer = null;
        }

        /// <summary>
        /// Each display gets a new GUID that the next interstitial click reuses.
        /// </summary>
        public void AD__AD_DISPLAY_VGP()
        {
            _vgpGUID = Analytics.Calculator.GetRandomGUID();
            Analytics.Calculator.ADContext adContext;
            adContext = new Analytics.Calculator.ADContext()
            {
                ad_type = "PLAYHAVEN",
                campaign_id = "PLAYHAVEN",
                conversion_award = string.Empty,
                conversion_revenue = string.Empty,
                freq_cap = string.Empty,
                ad_guid = _vgpGUID
            };
            LogEvent("AD", "AD_DISPLAY", "PLAYHAVEN", "PLAYHAVEN", null, 
                Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(adContext));
        }

        /// <summary>
        /// The GUID is attached to this click and then cleared, so a second click carries an empty
        /// GUID.
        /// </summary>
        public void AD__AD_CLICKED_VGP()
        {
            Analytics.Calculator.ADContext adContext;
            adContext = new Analytics.Calculator.ADContext()
            {
                ad_type = "PLAYHAVEN",
                campaign_id = "PLAYHAVEN",
                conversion_award = string.Empty,
                conversion_revenue = string.Empty,
                freq_cap = string.Empty,
                ad_guid = _vgpGUID
            };
            _vgpGUID = string.Empty;
            LogEvent("AD", "AD_CLICKED", "PLAYHAVEN", "AD_CLICKED", null, 
                Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(adContext));
        }

        /// <summary>
        /// Splits an ad reward across every watched video. For each one, it logs the conversion,
        /// stores that video's GUID under the hc key, clears the hc sink GUID and logs the acquired
        /// currency. Integer division applies: 10 over 3 videos gives 3 each. The watched list is
        /// cleared afterwards; zero or negative amounts do nothing.
        /// </summary>
        public void AD__AD_CONVERSION(int amount)
        {
            if (amount > 0)
            {
                Dictionary<string, string> partners = Calculator.GetWatchedVideoPartners();
                foreach (KeyValuePair<string, string> watchedVideo in partners)
                {
                    Analytics.Calculator.ADContext adContext;
                    adContext =
                        new Analytics.Calculator.ADContext()
                        {
                            ad_type = watchedVideo.Value,
                            campaign_id = watchedVideo.Value,
                            conversion_award = "HC",
                            conversion_revenue = string.Empty,
                            freq_cap = string.Empty,
                            ad_guid = watchedVideo.Key
                        };
                    Calculator.SetCVAOfferGUID(HC_CURRENCY_REF_ID, watchedVideo.Key);
                    Calculator.SetSINK_GUID(HC_CURRENCY_REF_ID, string.Empty);
                    AD__AD_CONVERSION(watchedVideo.Value, adContext);
                    ECO__CURRENCY_ACQUIRED(amount / partners.Count,
                        Env.play.rules.GetCurrencyRules().GetADsCurrency(), EventSource.CVA, null, null);
                }
                Analytics.Calculator.ClearWatchVideoList();
            }
        }

        /// <summary>
        /// The conversion name is the offer's type, or the campaign name when there is no offer,
        /// and the GUID stored under that name becomes the ad GUID. For offers with a reward other
        /// than free items, the GUID is copied to each rewarded currency and store item, and their
        /// sink GUIDs are cleared, so the later source events carry ad_guid. Exceptions are
        /// reported as handled.
        /// </summary>
        public void AD__AD_CONVERSION(CVAOfferRef offer, string campaign_id = "")
        {
            try
            {
                string campaignName = !string.IsNullOrEmpty(campaign_id)
                    ? campaign_id
                    : AD_Partners.ADCOLONY.ToString();
                string conversionName = campaignName;
                if (offer != null)
                {
                    conversionName = GetCVAType(offer);
                }

                Calculator.ADContext adContext = default(Calculator.ADContext);
                adContext.ad_type = conversionName;
                adContext.campaign_id = campaignName;
                adContext.conversion_award = "ITEM";
                adContext.conversion_revenue = string.Empty;
                adContext.freq_cap = string.Empty;
                adContext.ad_guid = Calculator.GetCVAOfferGUID(conversionName);
                if (offer != null && !(offer is CVAFreeItemsRef) &&
                    !string.IsNullOrEmpty(offer.rewardItemId)) //CVA_OFFER_FREE_ITEMS
                {
                    RewardRef reward = Env.play.reference.Find<RewardRef>(offer.rewardItemId);
                    if (reward != null && reward.currencies != null && reward.currencies.Count > 0)
                    {
                        for (int i = 0; i < reward.currencies.Count; i++)
                        {
                            CurrencyAmount amount = reward.currencies[i];
                            if (amount != null && amount.amount > 0)
                            {
                                Calculator.SetCVAOfferGUID(amount.currencyId, adContext.ad_guid);
                                Calculator.SetSINK_GUID(amount.currencyId, string.Empty);
                            }
                        }
                    }

                    // Only store items are tagged here; the reward's currencies were handled in
                    // the loop above.
                    if (reward != null && reward.store_items.Count > 0)
                    {
                        foreach (StoreItemRef item in reward.store_items)
                        {
                            Calculator.SetCVAOfferGUID(item.id, adContext.ad_guid);
                            Calculator.SetSINK_GUID(item.id, string.Empty);
                        }
                    }
                }
                AD__AD_CONVERSION(conversionName, adContext);
            }
            catch (Exception e)
            {
                Crittercism.LogHandledException(e);
            }
        }

        /// <summary>
        /// The name goes in the event name with st3 VIDEO; the context supplies the AD group.
        /// </summary>
        public void AD__AD_CONVERSION(string name, Calculator.ADContext context)
        {
            LogEvent("AD", "AD_CONVERSION", "VIDEO", name, null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForADEvents(context));
        }

        /// <summary>
        /// Examples: a double-reward offer with map type M gives "CVA_MissionDoubleReward_M" (plain
        /// when the map type is None); an energy offer gives its event type's name; a
        /// mission-reward offer joins its map type and result names. Null or any other offer gives
        /// "CVA_OFFER_NONE".
        /// </summary>
        private string GetCVAType(CVAOfferRef offer)
        {
            string res = "CVA_OFFER_NONE";
            if (offer is CVAMissionDoubleRewardRef)
            {
                res = "CVA_MissionDoubleReward";
                CVAMissionMapType cvaMissionMapType = (offer as CVAMissionDoubleRewardRef).mapType;
                if (cvaMissionMapType != CVAMissionMapType.None)
                    res += "_" + cvaMissionMapType;
            } 
            else if (offer is CVAEnergyRewardRef)
            {
                res = (((CVAEnergyRewardRef)offer).energyEventType).ToString();
            }
            else if (offer is CVAFreeItemsRef)
            {
                res = "CVA_OFFER_FREE_ITEMS";
            }
            else if (offer is CVAMissionRewardRef)
            {
                res = (((CVAMissionRewardRef)offer).mapType).ToString() + (((CVAMissionRewardRef)offer).missionResult).ToString();
            }

            return res;
        }

        /// <summary>
        /// Ad events carry only the player, A/B, navigation and deep-link groups plus the AD group.
        /// </summary>
        private Dictionary<string, string> MergeDataForADEvents(Calculator.ADContext context)
        {
            return Merge(
                GetDataGroupPLST(false), // GOT
                GetDataGroupAB(), // GOT
                GetDataGroupNAV(), // GOT
                GetDataGroupDL(), // GOT 
                GetDataGroupAD(context)
                );
        }
        #endregion

        #region PUSH methods

        /// <summary>
        /// The push id is stored in Calculator before the event is logged.
        /// </summary>
        public void PUSH__PUSH_TRANSMISSION(string idString)
        {
            Calculator.SavePushContent(idString);
            LogEvent("PUSH", "PUSH_TRANSMISSION", string.Empty, "PUSH_TRANSMISSION", null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForPUSHEvents());
        }

        public void PUSH__PUSH_DISPLAY()
        {
            LogEvent("PUSH", "PUSH_DISPLAY", string.Empty, "PUSH_DISPLAY", null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForPUSHEvents());
        }

        public void PUSH__PUSH_CLICKED()
        {
            LogEvent("PUSH", "PUSH_CLICKED", string.Empty, "PUSH_CLICKED", null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForPUSHEvents());
        }

        private Dictionary<string, string> MergeDataForPUSHEvents()
        {
            return Merge(
                GetDataGroupPLST(false), // GOT
                GetDataGroupAB(), // GOT
                GetDataGroupNAV(), // GOT
                GetDataGroupDL(), // GOT
                GetDataGroupPUSH()
            );
        }
        #endregion

        #region TS methods

        /// <summary>
        /// Skipped unless hard currency has been spent in the current VIP event.
        /// </summary>
        public void PROG__TS_INFO()
        {
            if (Env.play.rules.gameState.PlayerData.CurrentVIPEventHCSpent64 <= 0)
                return;

            LogEvent("PROG", "TS", "INFO", "TS", null, null, MergeDataForTSEvents());
        }

        public void PROG__TS_LEVEL_UP()
        {
            LogEvent("PROG", "TS", "LEVEL_UP", "TS", null, null, MergeDataForTSEvents());
        }

        private Dictionary<string, string> MergeDataForTSEvents()
        {
            return Merge(
                GetDataGroupPLST(false), // GOT
                GetDataGroupAB(), // GOT
                GetDataGroupNAV(), // GOT
                GetDataGroupDL(), // GOT
                GetDataGroupCPLST(false),
                GetDataGroupPVP(false),
                GetDataGroupCUW(false),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
        }
        #endregion

        #region AW methods

        public void AW__WAR_STARTED()
        {
            LogEvent("AW", "WAR_STARTED", string.Empty, "WAR_STARTED", null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForAWEvents());
        }

        public void AW__WAR_ENDED()
        {
            LogEvent("AW", "WAR_ENDED", "TIMER", "WAR_ENDED", null, 
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForAWEvents());
        }

        /// <summary>
        /// The AW data is gathered before the turn is recorded, so the event reflects the state
        /// before this move.
        /// </summary>
        public void AW__WAR_MOVE(bool emptyCell)
        {
            LogEvent("AW", "WAR_MOVE", emptyCell ? "BLANK" : "BATTLE", "WAR_MOVE", null,
                Calculator.GetLastPlayedMissionLevel(), 
                MergeDataForAWEvents());
            Calculator.MakeTurnOnClanWar();
        }

        private Dictionary<string, string> MergeDataForAWEvents()
        {
            return Merge(
                GetDataGroupPLST(false), // GOT
                GetDataGroupAB(), // GOT
                GetDataGroupNAV(), // GOT
                GetDataGroupDL(), // GOT
                GetDataGroupCPLST(false),
                GetDataGroupPVP(false),
                GetDataGroupCUW(false),
                GetDataGroupSOC(),
                GetDataGroupAW()
            );
        }
        #endregion

        #region SOC methods

        /// <summary>
        /// The given id is both the event name and socid1.
        /// </summary>
        public void SOC_FB_LOGIN(string id)
        {
            LogEvent("SOC", "LOGIN", "FACEBOOK", id, null, 
                Calculator.GetLastPlayedMissionLevel(), 
                MergeDataForFBEvents(id, string.Empty));
        }

        public void SOC_FB_LOGOUT(string id)
        {
            LogEvent("SOC", "LOGOUT", "FACEBOOK", id, null, 
                Calculator.GetLastPlayedMissionLevel(), 
                MergeDataForFBEvents(id, string.Empty));
        }

        /// <summary>
        /// Logs one event per recipient; an empty list logs nothing.
        /// </summary>
        public void SOC_FB_INVITE_SEND(string id, List<string> ids)
        {
            foreach(string recipientId in ids)
            {
                LogEvent("SOC", "INVITE_SEND", "FACEBOOK", id, null, 
                    Calculator.GetLastPlayedMissionLevel(), 
                    MergeDataForFBEvents(id, recipientId));
            }
        }

        public void SOC_FB_INVITE_ACCEPT(string recipientId)
        {
            LogEvent("SOC", "INVITE_ACCEPTED", "FACEBOOK", recipientId, null, 
                Calculator.GetLastPlayedMissionLevel(), 
                MergeDataForFBEvents(recipientId, string.Empty));
        }

        /// <summary>
        /// An unhandled brag type leaves st3 null. The name is the stored credential id.
        /// </summary>
        public void SOC_FB_BRAG(Zenmetor.ZenmetorAnalytic.Facebook.BragType type)
        {
            string bragName = null;
            switch (type)
            {
                case Zenmetor.ZenmetorAnalytic.Facebook.BragType.Pvp:
                    bragName = "PVP";
                    break;
                case Zenmetor.ZenmetorAnalytic.Facebook.BragType.Gun:
                    bragName = "GUN";
                    break;
                case Zenmetor.ZenmetorAnalytic.Facebook.BragType.LevelUp:
                    bragName = "LVLUP";
                    break;
            }
            LogEvent("SOC", "BRAG", bragName, Env.fb.credentials.id, null,
                Calculator.GetLastPlayedMissionLevel(), 
                MergeDataForFBEvents(string.Empty, string.Empty));
        }

        /// <summary>
        /// Clan and social-login events merge the social data with empty ids and put the CUW group
        /// last, at lowest priority.
        /// </summary>
        public Dictionary<string, string> MergeDataForClanEvents()
        {
            return Merge(
                MergeDataForSOCEvents(string.Empty, string.Empty),
                GetDataGroupCUW(false)
            );
        }

        public Dictionary<string, string> MergeDataForFBEvents(string id, string ids)
        {
            return Merge(
                MergeDataForSOCEvents(id, ids),
                GetDataGroupCUW(false)
            );
        }

        /// <summary>
        /// socid1 falls back to the stored credential id when no id is given; socid2 is always set,
        /// empty strings included.
        /// </summary>
        public Dictionary<string, string> MergeDataForSOCEvents(string id, string ids)
        {
            var data = Merge(
                GetDataGroupPLST(false),
                GetDataGroupAB(),
                GetDataGroupNAV(),
                GetDataGroupDL(),
                GetDataGroupCPLST(false),
                GetDataGroupPVP(false),
                GetDataGroupSOC(),
                GetDataGroupAW());
            data["socid1"] = !string.IsNullOrEmpty(id) ? id : Env.fb.credentials.id;
            data["socid2"] = ids;
            return data;
        }
        #endregion

        #region DCP Methods
        /// <summary>
        /// Adds url to the NAV group map; Dictionary.Add throws if that map already has a url key.
        /// </summary>
        public void BUNDLES_START(string url)
        {
            var tmp = Analytics.Data.GetDataGroupNAV();
            tmp.Add("url", url);
            LogEvent("DCP",
                null,
                null,
                "BUNDLES_START",
                null,
                null,
                Merge(tmp, GetDataGroupAB() /*DCP - AB*/));
        }

        /// <summary>
        /// Status is fail for any index state other than Succeeded. Only bundles cached during this
        /// load count toward size, in kilobytes by integer division, so 1536 bytes gives 1. Seconds
        /// are rounded and capped at 255 in the level field.
        /// </summary>
        public void BUNDLES_END(DateTime startTime, IndexInfo indexInfo)
        {
            string status = indexInfo.state != IndexInfo.State.Succeeded ? "fail" : "success";
            double spentSeconds = Calculator.GetSpentSeconds(startTime);
            int seconds = Calculator.Round(spentSeconds);
            string bracket = Calculator.GetTimeInterval(spentSeconds);
            long sizeBytes = 0;
            if (indexInfo.assetBundleInfo != null)
            {
                foreach (AssetBundleInfo info in indexInfo.assetBundleInfo)
                {
                    if (info.downloadInfo.cacheStatus == Zenmetor.AssetBundles.DownloadManager.Info.CacheStatus.JustCached)
                    {
                        sizeBytes += info.Size;
                    }
                }
            }
            long size = sizeBytes/1024;
            string bearer = Calculator.GetNetworkType();
            var tmp = Analytics.Data.GetDataGroupNAV();
            tmp.Add("source", indexInfo.source.ToString());
            tmp.Add("loaded_tag", indexInfo.BuildTag ?? "none");
            tmp.Add("cached_hash", indexInfo.PreviouslyCachedContentHash ?? "none");
            tmp.Add("loaded_hash", indexInfo.ContentHash ?? "none");
            tmp.Add("time_bracket", bracket);
            tmp.Add("download_size_kbytes", size.ToString());
            LogEvent("DCP",
                "BUNDLES_END",
                status,
                bearer,
                null,
                seconds >= 255 ? 255 : seconds,
                Merge(tmp, GetDataGroupAB() /*DCP - AB*/));
        }
        #endregion

        #region BD methods

        /// <summary>
        /// The caller's strings come last, so any key already present in a data group keeps the
        /// group's value.
        /// </summary>
        private Dictionary<string, string> MergeDataForBD(Dictionary<string, string> strings)
        {
            return Merge(
                GetDataGroupPLST(false),
                GetDataGroupAB(),
                GetDataGroupNAV(),
                GetDataGroupDL(),
                GetDataGroupCPLST(false),
                strings
            );
        }

        /// <summary>
        /// Logs an ITEM_SINK of one fewer than the items needed to evolve and then an ITEM_SOURCE
        /// of one crafted item. Example: 3 items to evolve give a sink of 2 and a source of 1. The
        /// same context is reused with sourceName and amount changed before the source event.
        /// </summary>
        public void ECO__RobotEvolve(string robotId, RobotEvolveRef evolve)
        {
            StoreItemRef storeItemRef = Env.play.GetStoreItemFor(evolve);
            string itemId = Calculator.GetItemIdFromStoreItem(storeItemRef);
            string categoryId = GetItemCategoryByStoreItemRef(storeItemRef);

            EconomyContext context = default(EconomyContext);
            context.storeItemRef = storeItemRef;
            context.purchasedItemRef = storeItemRef.item;
            context.sourceName = robotId;
            context.itemAmount = evolve.itemsToEvolveCount - 1;
            context.itemCategoryId = categoryId;
            context.itemId = itemId;

            Dictionary<string, string> data = MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem);
            data["source_type"] = categoryId;
            data["source"] = robotId;
            ECO__ITEM_SINK(context, data);

            context.sourceName = null;
            context.itemAmount = 1;
            ECO__ITEM_SOURCE(context, EventSource.Craft);
        }

        /// <summary>
        /// Logs a currency sink for the price and then an ITEM_SINK of evolution.itemsCount units,
        /// both under "&lt;item id&gt;_up" with the TRAP category and tied by the new sink GUID.
        /// </summary>
        public void ECO__EvolutionTrapItem_Step_Consume(EvolveRef evolution, StoreItemRef trapStoreItem,
            string currencyId, long price)
        {
            CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);

            string itemId = trapStoreItem.item.id + "_up";
            string itemCategoryId = "TRAP";
            string guid = Calculator.CreateSINK_GUID(itemId);

            EconomyContext context = default(EconomyContext);
            context.currencyAmount = price;
            context.currencyType = currencyRef;
            if (trapStoreItem != null)
            {
                context.storeItemRef = trapStoreItem;
                context.purchasedItemRef = trapStoreItem.item;
                context.itemId = itemId;
                context.itemCategoryId = itemCategoryId;
                context.itemAmount = 1;
                context.sourceName = itemId;
                Calculator.SetSINK_GUID(itemId, guid);
            }

            if (trapStoreItem != null)
            {
                Calculator.OnItemBought(trapStoreItem, context.currencyType, price);
            }

            ECO__CURRENCY_SINK_WITH_CONTEXT(currencyRef.id, context);

            {
                EconomyContext contextToFuse = default(EconomyContext);
                contextToFuse.storeItemRef = trapStoreItem;
                contextToFuse.purchasedItemRef = trapStoreItem.item;
                contextToFuse.itemId = itemId;
                contextToFuse.itemAmount = evolution.itemsCount;
                contextToFuse.itemCategoryId = itemCategoryId;
                contextToFuse.sourceName = itemId;
                Dictionary<string, string> data = MergeDataForEconomyEvents(null, contextToFuse, EconomyTransaction.SpendItem);
                data["source"] = itemId;
                data["source_type"] = trapStoreItem == null ? trapStoreItem.typeName : trapStoreItem.category_id;
                LogEvent("ECO", "ITEM_SINK", string.Empty,
                    contextToFuse.itemId,
                    contextToFuse.itemAmount <= int.MaxValue ? (int)contextToFuse.itemAmount : int.MaxValue,
                    Calculator.GetLastPlayedMissionLevel(),
                    data
                );
            }
        }

        /// <summary>
        /// Logs the trap's upgraded form as one unit produced by fusion, matching the item id used
        /// by the consume step.
        /// </summary>
        public void ECO__EvolutionTrapItem_Step_Fuse(StoreItemRef trapStoreItem)
        {
            string itemId = trapStoreItem.item.id + "_up";
            string itemCategoryId = "TRAP";

            EconomyContext contextSource = default(EconomyContext);
            contextSource.storeItemRef = trapStoreItem;
            contextSource.purchasedItemRef = trapStoreItem.item;
            contextSource.itemId = itemId;
            contextSource.itemAmount = 1;
            contextSource.itemCategoryId = itemCategoryId;
            contextSource.sourceName = "FUSION";
            Dictionary<string, string> dataSource = get_ECO__ITEM_SOURCE_data_and_modify_context(contextSource);
            dataSource["item"] = itemId;
            dataSource["item_category"] = itemCategoryId;
            dataSource["source"] = "FUSION";
            dataSource["source_type"] = "CRAFT";
            LogEvent("ECO", "ITEM_SOURCE", string.Empty,
                itemId,
                1,
                Calculator.GetLastPlayedMissionLevel(),
                dataSource);
        }

        /// <summary>
        /// Only updates Calculator; no event is logged.
        /// </summary>
        public void NAV__NAVIGATION(string screenTo)
        {
            Calculator.SetNavigation(screenTo);
        }

        /// <summary>
        /// The load time is recorded on every call, while the event itself is sent only once per
        /// instance.
        /// </summary>
        public void FIRST_GAMEPLAY()
        {
            Data.RecordGameLoadTime();

            if (!_firstGamePlayEventSent)
            {
                LogEvent("NAV", "FIRST_GAMEPLAY", string.Empty, string.Empty, null, 
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForSOCEvents(string.Empty, string.Empty));
                _firstGamePlayEventSent = true;
            }
        }

        private Dictionary<string, string> MergeDataForNavigationEvents()
        {
            return Merge(
                GetDataGroupPLST(false), // GOT
                GetDataGroupAB(), // GOT
                GetDataGroupNAV(), // GOT
                GetDataGroupDL(), // GOT 
                GetDataGroupCPLST(false),
                GetDataGroupCUW(false),
                GetDataGroupPVP(false),
                GetDataGroupWUS()
            );
        }
        
        /// <summary>
        /// Sends a raw map with no data groups; null or empty inputs become empty strings. If the
        /// mission level cannot be read, the exception is reported as handled and level 0 is sent.
        /// </summary>
        public void IAPADD__CUSTOM(string evtName, string productId, int? quantity, string transactionId, string originalTransactionID, int? errorCode)
        {
            var hashtable = new Dictionary<string, string>();
            hashtable.Add("telbeto1", Calculator.GetPlayerID());
            hashtable.Add("productId", string.IsNullOrEmpty(productId) ? string.Empty : productId);
            hashtable.Add("quantity", (quantity == null) ? string.Empty : quantity.Value.ToString());
            hashtable.Add("transactionId", string.IsNullOrEmpty(transactionId) ? string.Empty : transactionId);
            hashtable.Add("originalTransactionID", string.IsNullOrEmpty(originalTransactionID) ? string.Empty : originalTransactionID);
            hashtable.Add("errorCode", (errorCode == null) ? string.Empty : errorCode.Value.ToString());
            
            int lastPlayedMissionLevel = 0;
            try
            {
                lastPlayedMissionLevel = Calculator.GetLastPlayedMissionLevel();
            }
            catch (Exception e)
            {
                Crittercism.LogHandledException(e);
            }
            
            LogEvent("IAPADD", evtName, String.Empty, evtName, null, 
                lastPlayedMissionLevel, hashtable);
        }

        #endregion

        #region Data methods
        /// <summary>
        /// These wrappers pass straight through to Data, except the DL group, which comes from the
        /// deepLinking tracker.
        /// </summary>
        private Dictionary<string, string> GetDataGroupPLST(bool full)
        {
            return Data.GetDataGroupPLST(full);
        }

        private Dictionary<string, string> GetDataGroupCPLST(bool full)
        {
            return Data.GetDataGroupCPLST(full);
        }

        private Dictionary<string, string> GetDataGroupCUW(bool full)
        {
            return Data.GetDataGroupCUW(full);
        }

        private Dictionary<string, string> GetDataGroupPVP(bool full)
        {
            return Data.GetDataGroupPVP(full);
        }

        private Dictionary<string, string> GetDataGroupSOC()
        {
            return Data.GetDataGroupSOC();
        }

        private Dictionary<string, string> GetDataGroupWUS()
        {
            return Data.GetDataGroupWUS();
        }

        private Dictionary<string, string> GetDataGroupNAV()
        {
            return Data.GetDataGroupNAV();
        }

        private Dictionary<string, string> GetDataGroupMB()
        {
            return Data.GetDataGroupMB();
        }

        private Dictionary<string, string> GetDataGroupECO(EconomyContext context, EconomyTransaction transaction, bool full)
        {
            return Data.GetDataGroupECO(context, transaction, full);
        }

        private Dictionary<string, string> GetDataGroupDL()
        {
            return deepLinking.GetDataGroupDL();
        }

        private Dictionary<string, string> GetDataGroupAB()
        {
            return Data.GetDataGroupAB();
        }

        private Dictionary<string, string> GetDataGroupAD(Analytics.Calculator.ADContext context)
        {
            return Data.GetDataGroupAD(context);
        }

        private Dictionary<string, string> GetDataGroupPUSH()
        {
            return Data.GetDataGroupPUSH();
        }

        private Dictionary<string, string> GetDataGroupIAP(IAPContext context, bool full)
        {
            return Data.GetDataGroupIAP(context, full);
        }

        private Dictionary<string, string> GetDataGroupAW()
        {
            return Data.GetDataGroupAW();
        }

        /// <summary>
        /// No revenue is tracked on jailbroken devices or before senders exist. Currency balances
        /// are clamped to int.MaxValue, and every sender gets the same arguments and merged IAP
        /// data.
        /// </summary>
        public void TrackRevenue(IAPContext context)
        {
            if (Integrity.IsJailbroken()) return;

            Dictionary<string, string> args = MergeDataForIAPEvents(context);
            if (_senders!=null)
            {
                long hc = Calculator.HardCurrencyBalance();
                long sc = Calculator.SoftCurrencyBalance();
                for (int i = 0; i < _senders.Count; ++i)
                    _senders[i].TrackRevenue(Calculator.GetLastPlayedMissionLevel(),
                            Calculator.IAPCost(context),
                            Calculator.IAPPack(context),
                            Calculator.GetLastPlayedMissionID(),
                            Calculator.GetLastPlayedMissionType(),
                            Calculator.GetLastPlayedMissionTier(),
                            hc <= int.MaxValue ? (int)hc : int.MaxValue,
                            sc <= int.MaxValue ? (int)sc : int.MaxValue,
                            Calculator.TimeInGame(),
                            args);
            }
        }

        /// <summary>
        /// Entry point for most events: any exception from buffering, throttling or the senders is
        /// reported as handled so callers never see it.
        /// </summary>
        public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data)
        {
            try
            {
                LogEvent(st1, st2, st3, name, value, level, data, false);
            }
            catch (Exception e)
            {
                Crittercism.LogHandledException(e);
            }
        }

        /// <summary>
        /// Buffers while not ready, then applies throttling and calls every sender. Buffered events
        /// are throttled only when they are replayed, not when they are stored.
        /// </summary>
        public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data, bool tutorial)
        {
            if (!AllWasInited())
            {
                _cachedEvents.Add(new EventData(st1, st2, st3, name, value, level, data, tutorial));
                return;
            }
            if (!throttling.CanSendEvent(st1, st2))
                return;
            // Each sender is called in its own try, so one failing sender does not stop the rest.
            for (int i = 0; i < _senders.Count; i++)
            {
                try
                {
                    _senders[i].LogEvent(st1, st2, st3, name, value, level, data);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("DDD: KontagentSender.LogEvent -> " + e);
                    CustomAndroidUtils.Instance.ApteligentLogHandledException(e);
                }
            }
        }

        /// <summary>
        /// The first value for a key wins and null maps are skipped; the result is a new
        /// dictionary. Example: {a:1} merged with {a:2, b:3} gives {a:1, b:3}.
        /// </summary>
        public static Dictionary<string, string> Merge(params Dictionary<string, string>[] datas)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (Dictionary<string, string> data in datas)
            {
                if (data == null) continue;
                foreach (string key in data.Keys)
                {
                    if (!result.ContainsKey(key)) result.Add(key, data[key]);
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the list once with a single sender; later calls keep the existing list.
        /// </summary>
        private void TryAddSenders()
        {
            if (_senders == null)
            {
                _senders = new List<IAnalyticSender>();
                _senders.Add(new ZenmetorAnalyticSender());
            }
        }

        /// <summary>
        /// While a request is pending, new requests are dropped and their callbacks never run. The
        /// flag is cleared before the callback runs, so the callback may start the next request.
        /// </summary>
        private void UpdateLeaderboards(string leaderboardId, List<string> clans,
            System.Action<GetLeaderboardEntriesMessage> onResponse)
        {
            if (_leaderboardInSync) return;
            _leaderboardInSync = true;
            Env.telbeto.GetLeaderboardClanEntries(leaderboardId, clans, delegate(GetLeaderboardEntriesMessage resp)
            {
                _leaderboardInSync = false;
                LangUtils.InvokeEvent(onResponse, resp);
            });
        }

        /// <summary>
        /// Called from Update once readiness is true, so each replayed event goes through
        /// throttling to the senders in arrival order before the buffer is emptied.
        /// </summary>
        private void SendCachedEvents()
        {
            for (int i = 0; i < _cachedEvents.Count; i++)
            {
                LogEvent(_cachedEvents[i].st1, _cachedEvents[i].st2,
                _cachedEvents[i].st3, _cachedEvents[i].name,
                _cachedEvents[i].value, _cachedEvents[i].level,
                _cachedEvents[i].data, _cachedEvents[i].tutorial);
            }
            _cachedEvents.Clear();
        }

        /// <summary>
        /// Disabled senders are ignored; with every enabled sender inited, including an empty list,
        /// readiness depends only on throttling having been inited.
        /// </summary>
        private bool AllWasInited()
        {
            if (_senders == null) return false;
            for (int i = 0; i < _senders.Count; i++)
            {
                if (_senders[i].enabled && !_senders[i].inited) return false;
            }
            return throttling.wasInited;
        }
        #endregion

        /// <summary>
        /// Named logger singletons; each constructor sets the logger name used for its output.
        /// </summary>
        public class LoggerGameAnalytic : LoggerSingleton<LoggerGameAnalytic>
        {
            public LoggerGameAnalytic()
            {
                SetLoggerName("GlobalLogger.GameAnalytic");
            }
        }

        public class LoggerGameAnalyticTutorial : LoggerSingleton<LoggerGameAnalyticTutorial>
        {
            public LoggerGameAnalyticTutorial()
            {
                SetLoggerName("GlobalLogger.GameAnalytic.Tutorial");
            }
        }
    }
}
