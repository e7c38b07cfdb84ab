namespace Analytics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Zenmetor.ABTesting;
    using Zenmetor.ContractKiller3;
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.DynamicContentPipeline;
    using Zenmetor.Platform;
    using Zenmetor.StringInterning;
    using UnityEngine;
    using EventType = Zenmetor.ContractKiller3.Model.EventType;
    
    public static class Data
    {
        private const string SESSION_COUNT_KEY = "AnalyticSessionCount";
        private static float _gameLoadTime;

        static Data()
        {
        }

        /// <summary>
        /// Builds the general player-state group. When full is false, scenario-only fields keep
        /// their keys but carry empty values.
        /// </summary>
        public static Dictionary<string, string> GetDataGroupPLST(bool full)
        {
            var data = new Dictionary<string, string>();

            data.Add("hm", Calculator.MonetizationCounter().ToString());
            
            //“totrev“: Total Real money spent playing  - Since cohort start time
            data.Add("totrev", Calculator.TotalIAPRevenueInCents().ToString());

            var ccyRef = Env.play.reference.GetAll<CurrencyRef>();
            foreach (var ccy in ccyRef)
            {
                if (!ccy.trackInAnalytics)
                {
                    continue;
                }
                // An empty analytics key falls back to the currency id. Two currencies mapping to
                // the same key, or a key colliding with a fixed key such as "pl", make Add throw.
                var balanceKey = string.IsNullOrEmpty(ccy.analyticsBalanceKey) ? (string)ccy.id : ccy.analyticsBalanceKey;
                data.Add(balanceKey, Env.play.rules.GetCurrencyRules().GetCurrencyAmount((string)ccy.id).ToString());
            }

            var equippedBase = Env.play.GetEquippedBaseDescriptor();
            //“sup_cap”: Supply total capacity - Cohort start time
            data.Add("sup_cap", equippedBase.supply_cap.ToString());

            //“sup_amt”: Supply currently held - Cohort start time
            data.Add("sup_amt", Env.supplyCollector.collectedCount.ToString());
            
            //“vault_cap”: Vault total capacity - Cohort start time
            data.Add("vault_cap", equippedBase.vault_cap.ToString());
            
            //”vault_amt”: Vault currently held - Cohort start time
            data.Add("vault_amt", Calculator.ThirdCurrencyBalance().ToString());

            //“pl”: player level
            data.Add("pl", Calculator.PlayerLevel().ToString());

            //“exp”: Experience points
            data.Add("exp", Calculator.PlayerExperience().ToString());

            //“tig”: Time in game
            data.Add("tig", Calculator.TotalTimeInGame().ToString());

            //“ttig”: Time in Game first 24 hours  - Cohort
            data.Add("ttig", Calculator.TotalTimeInGame().ToString());
            
            //“mt”: Last played mission type - Ex: Storyline, Built for War, etc
            data.Add("mt", Calculator.GetLastPlayedMissionType());
            
            //“md”: Last played mission difficulty
            data.Add("md", Calculator.GetLastPlayedMissionDifficulty());
            
            //“tier”: Last played mission tier
            data.Add("tier", Calculator.GetLastPlayedMissionTier());
            
            ///This value shall be left blank in event if scenario is not in a base
            //“mrm”: Mission room number - Gameplay, can be left blank if scenario is not in base
            data.Add("mrm", !full ? string.Empty : Calculator.MissionRoomNumber().ToString());

            ///This value shall be left blank in event if scenario is not in a base
            //“mrn”: Mission room name - Gameplay, can be left blank if scenario is not in base
            data.Add("mrn", !full ? string.Empty : Calculator.MissionRoomName());

            //“mid”: Last played Mission ID
            data.Add("mid", Calculator.GetLastPlayedMissionID());

            //Health remaining on a base – Cohort
            data.Add("hlth", !full ? string.Empty : Calculator.CurrentPlayerHealth().ToString());

            //“rm_hlth”: same as hlth
            data.Add("rm_hlth", !full ? string.Empty : Calculator.PlayerRoomHealth().ToString());

            //“hlth_tot”: Total health on a base - Cohort
            data.Add("hlth_tot", equippedBase.player_health.ToString());
            
            //“rob”: array of equipped robots - Cohort
            data.Add("rob", Calculator.GetEquippedRobots());
        
            return data;
        }

        public static Dictionary<string, string> GetDataGroupIAP(IAPContext context, bool full)
        {
            var data = new Dictionary<string, string>();
            data.Add("iap_origin", Calculator.IAPOrigin(context));
            data.Add("iap_pack", Calculator.IAPPack(context));
            data.Add("iap_type", Calculator.IAPType(context));
            data.Add("transaction_id", !full ? string.Empty : Calculator.IAPTransactionId(context));

            // should be present only if IAP fails
            data.Add("fail_code", !full || !context.failed ? string.Empty : context.failCode.ToString());
            
            return data;
        }

        public static Dictionary<string, string> GetDataGroupPUSH()
        {
            var data = new Dictionary<string, string>();
            data.Add("campaign_id", Calculator.GetPUSHContentID());
            data.Add("text", Calculator.GetPUSHText());
            return data;
        }


        public static Dictionary<string, string> GetDataGroupPVP(bool full)
        {
            var data = new Dictionary<string, string>();
            //“fuel”: How much fuel is left and what is the cost of the IAP – so I know when a user will
            //take action to buy Fuel – Event based
            data.Add("fuel", Calculator.Fuel().ToString());
            
            //“vict”: Delta of Victory Points on last played opponent – Event based 
            int points = 0;
            // Victory delta is nonzero only while the player is in an event, and it adds the
            // pending rewarded AP to the stored AP.
            if (!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentEventName))
            {
                points = Env.play.rules.gameState.AP + Calculator.GetPlayerRewardedAP();
            }
            
            data.Add("vict", points.ToString());

            PVPEventRef eventRef = null;
            if (!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentEventName))
            {
                eventRef = Env.play.reference.Get<PVPEventRef>(Env.play.rules.gameState.PlayerData.CurrentEventName);
            }

            // Classic and bracket flags are mutually exclusive, so at most one of the event name
            // fields below is non-null.
            var isInClassicPvpEvent = eventRef != null && eventRef.eventType == EventType.PVPEvent;
            var isInBracketPvpEvent = eventRef != null && eventRef.eventType == EventType.PVPBracketEvent;

            string classicPvpEventName = !isInClassicPvpEvent ? null : Env.play.rules.gameState.PlayerData.CurrentEventName;
            string bracketPvpEventName = !isInBracketPvpEvent ? null : Env.play.rules.gameState.PlayerData.CurrentEventName;
            
            //o	“pvp_evt_name” - Event name for classic event (returns NULL if event played was different)
            data.Add("pvp_evt_name", classicPvpEventName);
            
            //o	“cl_evt_name” - Same metric as pvp_evt_name

            data.Add("cl_evt_name", classicPvpEventName);
            
            //o	“br_event” - Event name for bracket event (returns NULL if event played was different)
            data.Add("br_event", bracketPvpEventName);

            int brRank = 0;
            if (isInBracketPvpEvent)
            {
                brRank = Calculator.GetBracketEventRank();
            }

            int clPvpEvtRank = 0;
            int clClanEvtRank = 0;
            if (isInClassicPvpEvent)
            {
                clPvpEvtRank = Calculator.GetGlobalEventRank();

                if (Env.clan.rules.IsInClan())
                {
                    clClanEvtRank = Calculator.GetClanEventRank();
                }
            }

            //o	“pvp_evt_rnk” – NULL if the tournament name is different, else it returns 0 if not ranked - Event based
            data.Add("pvp_evt_rnk", clPvpEvtRank <= 0 ? string.Empty : clPvpEvtRank.ToString());

            //o	“cl_evt_rnk” – NULL if the tournament name is different, else it returns 0 if not ranked - Event based
            data.Add("cl_evt_rnk", clClanEvtRank <= 0 ? string.Empty : clClanEvtRank.ToString());
            
            //o	“br_rnk” - NULL if the tournament name is different, else it returns 0 if not ranked - Event based
            data.Add("br_rnk", brRank <= 0 ? string.Empty : brRank.ToString());
            
            // Get Data about Bracket PVP event if you played one.
            string bracketName = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketName;
            data.Add("br_name", Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId);

            // br_id is the literal text "null", not an empty value, when there is no bracket name
            // or the name has no colon.
            string bracket_id = "null"; // For some reason they want to send string "null" instead of empty data.
            if (bracketName != null && bracketName.Contains(":"))
            {
                // Only the text after the last colon is kept. "a:b:42" gives "42".
                bracket_id = bracketName.Substring(bracketName.LastIndexOf(":")+1);
            }
            data.Add("br_id", bracket_id);
            
            var bracketEventBracketParams = Calculator.GetBracketEventBracketParams();
            data.Add("br_rev", bracketEventBracketParams[0]);
            data.Add("br_vp", bracketEventBracketParams[1]);
            data.Add("br_ap", bracketEventBracketParams[2]);
            
            //o	“br_league” must have bracket name so must have leagueRefId 
            string leagueId = string.Empty;
            if (!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId))
            {
                var playerBracketRef = Env.play.reference.Find<PVPEventBracketRef>(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId);
                if (playerBracketRef != null)
                {
                    leagueId = (string)playerBracketRef.leagueId;
                }
            }
            data.Add("br_league", leagueId);
            
            //o	“pr_ev_name”, “pr_ev_id”, “pr_ev_vp”
            data.Add("pr_ev_name", Env.play.rules.gameState.PlayerData.LastFinishedEventName);
            data.Add("pr_ev_id", Calculator.GetLastPVPEventId());
            data.Add("pr_ev_vp", Env.play.rules.gameState.PlayerData.APInLastFinishedEvent.ToString());
            
            //“up_sup”: Metric that tells us the lvl of the supply upgrade (use metric in example above)	- Scenario based
            int levelsTable = 0;
            UpgradesData baseUpgrades = InventoryUtils.GetBaseUpgrades(Env.play.rules.gameState.Inventory);
            string upgradeId;
            // All three upgrade fields use the same economy upgrade level, which is the parent
            // level count plus one, or 0 when no economy upgrade is installed.
            if(baseUpgrades.TryGetValue(UpgradeType.base_parameter_economy, out upgradeId))
            {
                BaseUpgradeRef baseUpgrade = Env.play.reference.Get<BaseUpgradeRef>(upgradeId);
                levelsTable = baseUpgrade.parent_levels_count + 1;
            }
            data.Add("up_sup", levelsTable.ToString());
            
            //o	“up_prod”: Tells us the lvl of the magazine upgrade	- Scenario based
            data.Add("up_prod", levelsTable.ToString());
            
            //o	“up_stor”: Tells us the lvl of the storage upgrade	- Scenario based
            data.Add("up_stor", levelsTable.ToString());
            
            //“telbeto1”: Unique ID of the player
            data.Add("telbeto1", Calculator.GetPlayerID());
            
            //“drone_parts”: Drone parts for AI robot – Cohorted value
            data.Add("drone_parts", Calculator.GetDronePartsString());
            
            //“opp_bp”: Power level of their opponent account.- Scenario based
            data.Add("opp_bp", !full ? string.Empty : Calculator.OpponentBasePower().ToString());

            //“rating_play”: Player’s trophy - Scenario based
            data.Add("rating_play", (Env.play.rules.gameState.pvpWinPoints+Calculator.GetPlayerRewardedVP()).ToString());
            
            //“rating_opp”: Opponent’s trophy - Scenario based
            data.Add("rating_opp", !full ? string.Empty : Calculator.GetOpponentRating().ToString());

            //“revg”: Gives us an ability to know how many players played before seeking revenge - Scenario based
            data.Add("revg", !full ? string.Empty : Calculator.GetRevengeStatus().ToString());
            
            //“telbeto2”: Unique ID of the player’s foe – Scenario based
            var opponentId = Calculator.GetOpponentID();
            // An empty or null opponent id, or a payload that is not full, reports an empty
            // telbeto2.
            data.Add("telbeto2", (!full || string.IsNullOrEmpty(opponentId)) ? string.Empty : opponentId);
            
            ///Drones data
            ApplyDronesInfo(data);
            
            return data;
        }
    
        private static void ApplyDronesInfo(Dictionary<string, string> data)
        {
            InventoryData inventory = Env.play.rules.gameState.Inventory;
            // “drone_avl”: Availability of an AI drone in the hangar – Cohorted value
            data.Add("drone_avl", !inventory.HasAnySupportDrone() ? "0" : "1");

            List<SupportDroneWeaponData64> weaponsData = Env.play.rules.GetEquippedSupportDroneWeaponsData();
            //“drone_guns”: Comma separated name of weapons the AI drone is carrying - 4 value string [Cohorted value], each index maps to a single drone gun type (0: Minigun, 1: Rocket Launcher, 2: Heal, 3: Shield)
            //“drone_gns_lvl”: Corresponding levels of the items in the “drone_guns” field
            //o	Gun level numbers:
            //§	1, 2, 3 Mythical
            //§	4, 5, 6 M3D4L
            //§	7, 8, 9 GOD
            //o	So 6 might be a level 3 Mythical gun
            //“drone_xp”, “drone_lvl”: Comma separated XP and level
            string[] gunNames = new []{string.Empty, string.Empty, string.Empty, string.Empty};
            string[] gunLevels = new []{string.Empty, string.Empty, string.Empty, string.Empty};
            foreach (SupportDroneWeaponData64 gunData in weaponsData)
            {
                SupportDroneWeaponRef gunRef =
                    Env.play.reference.Get<SupportDroneWeaponRef>(gunData.Id);
                // A weapon type outside the four handled cases leaves index at -1, and the array
                // write below would throw.
                int index = -1; 
                switch (gunRef.weapon_type)
                {
                    case DroneWeaponType.minigun:
                        index = 0;
                        break;
                    case DroneWeaponType.rocket_launcher:
                        index = 1;
                        break;
                    case DroneWeaponType.heal_gun:
                        index = 2;
                        break;
                    case DroneWeaponType.shield_gun:
                        index = 3;
                        break;
                }
                gunNames[index] = gunRef.id;

                // Levels are derived from the weapon's accumulated XP through the level table, not
                // read from stored data.
                int gunLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(gunRef, gunData.Xp).level;
                gunLevels[index] = gunLevel.ToString();
            }
            data.Add("drone_guns", string.Join(",", gunNames));
            data.Add("drone_gns_lvl", string.Join(",", gunLevels));

            if (inventory.HasAnySupportDrone())
            {
                SupportDroneData64 droneData = inventory.GetSupportDrone();
                SupportDroneRef droneRef = Env.play.reference.Get<SupportDroneRef>(droneData.Id);
                long droneXp = droneData.Xp;
                int droneLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneXp).level;

                data.Add("drone_xp", droneXp.ToString());
                data.Add("drone_lvl", droneLevel.ToString());
            }
            else
            {
                data.Add("drone_xp", string.Empty);
                data.Add("drone_lvl", string.Empty);
            }
        }

        private static int SessionCount
        {
            get
            {
                // The count lives in PlayerPrefs, so it persists across launches and starts from 0
                // on a fresh install.
                return PlayerPrefs.GetInt(SESSION_COUNT_KEY, 0);
            }
            set
            {
                PlayerPrefs.SetInt(SESSION_COUNT_KEY, value);
            }
        }
        
        public static void IncreaseSessionCount()
        {
            SessionCount++;
        }

        internal static void AddSessionCountToData(Dictionary<string, string> data)
        {
            data.Add("sess_cnt", SessionCount.ToString());
        }

        internal static void AddSessionDurationToData(Dictionary<string, string> data)
        {
            // Duration is seconds since app start, rounded, and counts time spent paused or in the
            // background.
            data.Add("sess_dur", Mathf.RoundToInt(Time.realtimeSinceStartup).ToString());
        }

        public static void RecordGameLoadTime()
        {
            // Only the first call records a time. Later calls keep the first value for the rest of
            // the process.
            if(_gameLoadTime == 0)
            {
                _gameLoadTime = Time.realtimeSinceStartup;
            }
        }
        
        private static void AddLoadingTimeToData(Dictionary<string, string> data)
        {
            // Before RecordGameLoadTime runs, glt reports 0. Otherwise it reports whole seconds,
            // truncated.
            data.Add("glt", Mathf.FloorToInt(_gameLoadTime).ToString());
        }

        public static Dictionary<string, string> GetDataGroupAB()
        {
            var data = new Dictionary<string, string>();
            
            ABTestingResolution abTestingResolution = DynamicContent.ABTestingResolution;
           
            data.Add("test_group", abTestingResolution == null ? "unresolved":abTestingResolution.VariantId);

            data.Add("test_name", "test_name");
            
            return data;
        }

        public static Dictionary<string, string> GetDataGroupCPLST(bool full)
        {
            var data = new Dictionary<string, string>();
            
            //‘ts_spenf’: “HC spent in the current timed event” – Cohorted timed event based
            VIPEventRef currentEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(Env.play.rules);
            long hcSpent = Env.play.GetCurrentVIPEventHCSpent();
            data.Add("ts_spent", currentEvent == null ? string.Empty : hcSpent.ToString());

            //‘ts_lvlr’: “HC spent level range”
            if (currentEvent != null)
            {
                // Last() throws on an empty rewards list, so an active VIP event must have at
                // least one reward.
                VIPEventRewardRef last = currentEvent.rewards.Last();
                bool moreLast = hcSpent > last.hc_goal;
                // FindLast and Find rely on rewards being sorted by ascending hc_goal; an unsorted
                // list yields a range that does not bracket the spend.
                VIPEventRewardRef prev = currentEvent.rewards.FindLast(
                    g => g.hc_goal < (!moreLast ? hcSpent : last.hc_goal));
                VIPEventRewardRef next = !moreLast ? currentEvent.rewards.Find(g => g.hc_goal >= hcSpent) : last;

                long from = prev == null ? 0 : prev.hc_goal;
                // A null next falls back to from, so the range collapses to a single value instead
                // of an open end.
                long to = next == null ? from : next.hc_goal;

                data.Add("ts_lvlr", string.Format("[{0}-{1}]", from, to));
            }
            else
            {
                data.Add("ts_lvlr", string.Empty);
            }
            
            ///‘ts_event’: NULL if player is not in a timed event, else it returns the ID of the timed event (scenario-based)
            data.Add("ts_event", currentEvent == null ? string.Empty : currentEvent.id);
            
            ///‘ts_type’: NULL if player is not in a timed event, else it returns the TYPE of the timed event (scenario-based)
            data.Add("ts_type", currentEvent == null ? string.Empty : (!currentEvent.autorun ? "DateRun" : "Autorun"));

            /// Has been onboarded or not on trade show event (scenario-based)
            data.Add("ts_onbrd", Calculator.GetOnboardingVIPEventCompleted());
      
            /// MaxAwards reached on the prev 3d show
            data.Add("ts_prev_pl", Calculator.GetMaxLevelInPrevVIP().ToString());

            ///Maximum awards unlocked in last timed event (CUMULATIVE AWARD NAME)
            data.Add("ts_prev_aw", Calculator.GetMaxAwardInPrevVIP().ToString());
                       
            //‘ts_ttl’: “Total Number of Unique VIP events a player Participates in”
            List<string> vipPlayedEvents = Calculator.GetParticipatedEvents().Split(',').ToList();
            // Split on an empty string yields one empty entry, so removing empties is what makes
            // zero participated events count as 0 rather than 1.
            vipPlayedEvents.RemoveAll(ev => string.IsNullOrEmpty(ev));
            // ts_ttl is counted before archived events are filtered out below, so it still
            // includes events no longer in the reference data.
            data.Add("ts_ttl", vipPlayedEvents.Count.ToString());
            
            //‘ts_cmpl_ttl’: Total Number of Timed Events for which a Player Completes All available Levels
            List<string> vipFinalStateEvents = Calculator.GetCompletedEvents().Split(',').ToList();
            vipFinalStateEvents.RemoveAll(ev => string.IsNullOrEmpty(ev));
            // ts_cmpl_ttl is likewise counted before the archive filter.
            data.Add("ts_cmpl_ttl", vipFinalStateEvents.Count.ToString());

            string currentEventName = Calculator.GetVIPEventName();
            if (!string.IsNullOrEmpty(currentEventName))
            {
                // A stored current event name that no longer resolves is cleared from storage
                // here, so the Get below on currentEventName only runs for an event that exists.
                if ((Env.play.reference.Get<VIPEventRef>(currentEventName) == null))
                {
                    Calculator.RemoveVIPEventName();
                    currentEventName = null;
                }
            }
            // Filter for 'archived' (previous) vip events. 
            // Because we store all VIP data for each user, and sometimes VIP events got
            // removed from the VIP event pool - so we don't want to count them here.
            vipPlayedEvents.RemoveAll(ev => (Env.play.reference.Find<VIPEventRef>(ev) == null));
            vipFinalStateEvents.RemoveAll(ev => (Env.play.reference.Find<VIPEventRef>(ev) == null));

            // With no current VIP event, the type counts below compare against autorun events.
            bool isAutorun = true;
            if (string.IsNullOrEmpty(currentEventName) == false)
            {
                isAutorun = Env.play.reference.Get<VIPEventRef>(currentEventName).autorun;
            }

            // Calculating value of 'ts_type_ttl' variable
            int thisTypeEventsCount = 0;
            // ts_type_ttl counts played events of the same run type as the current event, anywhere
            // in the list.
            vipPlayedEvents.ForEach(ev =>
            {
                if (Env.play.reference.Get<VIPEventRef>(ev).autorun == isAutorun)
                {
                    thisTypeEventsCount++;
                }
            });
            
            data.Add("ts_type_ttl", thisTypeEventsCount.ToString());

            // Calculating value of 'ts_ct_cmpl_ttl' variable
            thisTypeEventsCount = 0;
            vipFinalStateEvents.ForEach(ev =>
            {
                if (Env.play.reference.Get<VIPEventRef>(ev).autorun == isAutorun)
                {
                    thisTypeEventsCount++;
                }
            });
            data.Add("ts_ct_cmpl_ttl", thisTypeEventsCount.ToString());

            // Calculating value of 'ts_cons' variable
            thisTypeEventsCount = 0;
            // ts_cons resets on every event of the other type, so it is the length of the trailing
            // run of same-type events. For types A,A,B,A,A with current type A the result is 2,
            // not 4.
            vipPlayedEvents.ForEach(ev =>
            {
                if (Env.play.reference.Get<VIPEventRef>(ev).autorun == isAutorun)
                {
                    thisTypeEventsCount++;
                }
                else
                {
                    thisTypeEventsCount = 0;
                }
            });
            data.Add("ts_cons", thisTypeEventsCount.ToString());

            // Calculating value of 'ts_cons_cmpl' variable
            thisTypeEventsCount = 0;
            // ts_cons_cmpl applies the same trailing-run rule to completed events, so list order
            // decides the result.
            vipFinalStateEvents.ForEach(ev =>
            {
                if (Env.play.reference.Get<VIPEventRef>(ev).autorun == isAutorun)
                {
                    thisTypeEventsCount++;
                }
                else
                {
                    thisTypeEventsCount = 0;
                }
            });
            data.Add("ts_cons_cmpl", thisTypeEventsCount.ToString());

            //‘ts_aw’: Name of current unlocked award in the shop
            data.Add("ts_aw", currentEvent == null ? string.Empty : Calculator.GetVIPEventCurrentReward());
            
            //‘ts_awf’: Name of first award
            data.Add("ts_awf", currentEvent == null ? string.Empty : Calculator.GetVIPEventInitialReward());
            
            //‘ts_aw_t’: Name of end award
            data.Add("ts_awt", currentEvent == null ? string.Empty : Calculator.GetVIPEventTargetReward());
            //’Last reward level in current timed event (cumulative award name)'
            data.Add("pl_ts", currentEvent == null ? string.Empty : Calculator.GetVIPEventLastRewardLevel());

            data.Add("bdpwr", Calculator.BaseDefensePower().ToString());

            data.Add("pfail", !full ? string.Empty : Calculator.GetDamageDonePerEnemyInMission().ToString());

            data.Add("lmout", Calculator.GetLmout());

            var lastMissionRef = Calculator.GetLastPVEMissionRef();
            data.Add("last_pve", Calculator.GetMIDByMissionRef(lastMissionRef));

            // The live mission, when one exists, takes precedence over the stored last-played
            // flag.
            bool chall = Zenmetor.ContractKiller3.PrototypeGame.Mission == null
                ? Calculator.IsLastPlayedMissionChallenge()
                : Zenmetor.ContractKiller3.PrototypeGame.Mission.IsChallenge;

            data.Add("clng", (chall ? 1 : 0).ToString());
            // Clamped at 0 so a count above the daily allowance never reports a negative
            // remainder. With 3 per day and 5 taken, clngn is 0.
            data.Add("clngn", Mathf.Max(Env.play.rules.consts.challengePerDay - Env.play.rules.gameState.PlayerData.ChallengesTodayCount, 0).ToString());
   
            //“wst”: Consecutive Win streak in PVP
            data.Add("wst", Env.play.rules.gameState.consecutiveWinsRegularPVP.ToString());
            
            //“fst”: Consecutive defeats
            data.Add("fst", Env.play.rules.gameState.loseCount.ToString());
            
            AddSessionCountToData(data);
            
            //"glt": Game loading time
            AddLoadingTimeToData(data);

            var totalFloors = Env.play.rules.gameState.endlessModeFloorFromLastCheckpoint;

            data.Add("endl_mf", totalFloors.ToString());

            long score = Env.play.rules.gameState.endlessModeHiScore;
            // The live endless-mode score is used only when it beats the saved high score, so an
            // in-progress run can raise the reported value but never lower it.
            if (GameplayController.Present && GameplayController.EndlessModeController != null)
            {
                if (GameplayController.EndlessModeController.Score > score)
                {
                    score = GameplayController.EndlessModeController.Score;
                }
            }

            data.Add("endl_sc", score.ToString());
            return data;
        }

        public static Dictionary<string, string> GetDataGroupCUW(bool full)
        {
            var data = new Dictionary<string, string>();

            // Trial missions report only the lent trial weapon, in the one slot that matches its
            // type; every other slot stays empty.
            if (Zenmetor.ContractKiller3.PrototypeGame.Mission != null && 
                Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref != null && 
                Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.mission_type == MissionType.trial)
            {
                // The "as" cast yields null when the trial item is not a PlayerWeaponRef, and the
                // Get_type calls below would then throw.
                var item = Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.weapon_trial_item.item as PlayerWeaponRef;
                data.Add("pw1", item.Get_type() == WeaponType.Sniper ? item.id:string.Empty);
                data.Add("pw1_pwr", item.Get_type() == WeaponType.Sniper ? item.power.ToString():string.Empty);
                data.Add("pw1_up", string.Empty); // Non-sense for TrialMisisons, can't apply upgrades in Trial Missions
                
                data.Add("pw2", item.Get_type() == WeaponType.Assault ? item.id:string.Empty);
                data.Add("pw2_pwr", item.Get_type() == WeaponType.Assault ? item.power.ToString():string.Empty);
                data.Add("pw2_up", string.Empty); // Non-sense for TrialMisisons, can't apply upgrades in Trial Missions
                
                data.Add("sw1", item.Get_type() == WeaponType.Heavy ? item.id:string.Empty);
                data.Add("sw1_pwr", item.Get_type() == WeaponType.Heavy ? item.power.ToString():string.Empty);
                data.Add("sw1_up", string.Empty); // Non-sense for TrialMisisons, can't apply upgrades in Trial Missions
                
                data.Add("sw2", item.Get_type() == WeaponType.Energy ? item.id:string.Empty);
                data.Add("sw2_pwr", item.Get_type() == WeaponType.Energy ? item.power.ToString():string.Empty);
                data.Add("sw2_up", string.Empty); // Non-sense for TrialMisisons, can't apply upgrades in Trial Missions
            }
            else
            {
                PlayerWeaponDescriptor weaponSniper = Calculator.GetWeapon(WeaponType.Sniper);
                data.Add("pw1", weaponSniper == null ? string.Empty : weaponSniper.id);
                data.Add("pw1_pwr", weaponSniper == null ? string.Empty : Env.play.GetPower(weaponSniper).ToString());
                data.Add("pw1_up", weaponSniper == null ? string.Empty : Calculator.GetWeaponUpgradeString(weaponSniper));

                PlayerWeaponDescriptor weaponAssault = Calculator.GetWeapon(WeaponType.Assault);
                data.Add("pw2", weaponAssault == null ? string.Empty : weaponAssault.id);
                data.Add("pw2_pwr", weaponAssault == null ? string.Empty : Env.play.GetPower(weaponAssault).ToString());
                data.Add("pw2_up", weaponAssault == null ? string.Empty : Calculator.GetWeaponUpgradeString(weaponAssault));

                PlayerWeaponDescriptor weaponHeavy = Calculator.GetWeapon(WeaponType.Heavy);
                data.Add("sw1", weaponHeavy == null ? string.Empty : weaponHeavy.id);
                data.Add("sw1_pwr", weaponHeavy == null ? string.Empty : Env.play.GetPower(weaponHeavy).ToString());
                data.Add("sw1_up", weaponHeavy == null ? string.Empty : Calculator.GetWeaponUpgradeString(weaponHeavy));

                PlayerWeaponDescriptor weaponEnergy = Calculator.GetWeapon(WeaponType.Energy);
                data.Add("sw2", weaponEnergy == null ? string.Empty : weaponEnergy.id);
                data.Add("sw2_pwr", weaponEnergy == null ? string.Empty : Env.play.GetPower(weaponEnergy).ToString());
                data.Add("sw2_up", weaponEnergy == null ? string.Empty : Calculator.GetWeaponUpgradeString(weaponEnergy));
            }

            data.Add("armbod", Calculator.HasArmor() ? Calculator.GetArmorId() : string.Empty);
            
            data.Add("thrknf", Calculator.GetCountableAmount(CountableItemType.knife).ToString());
            
            data.Add("stick",  Calculator.GetCountableAmount(CountableItemType.sticky_grenade).ToString());
            
            data.Add("medkt",  Calculator.GetCountableAmount(CountableItemType.medkit).ToString());
            
            data.Add("rock",   Calculator.GetCountableAmount(CountableItemType.law_rocket).ToString());

            // Per-mission usage fields are sent only for full payloads; otherwise the keys are
            // still present with empty values so every event carries the same key set.
            if (full)
            {
                data.Add("armr_used", Calculator.ArmorDamagedInMission().ToString());
            }
            else
            {
                data.Add("armr_used", string.Empty);
            }
            
            data.Add("thrknf_used", !full ? string.Empty : Calculator.KnifesUsedInMission().ToString());
            
            data.Add("stick_used",  !full ? string.Empty : Calculator.StickyUsedInMission().ToString());

            data.Add("medkt_used",  !full ? string.Empty : Calculator.MedkitsUsedInMission().ToString());
            
            data.Add("rock_used",   !full ? string.Empty : Calculator.RocksUsedInMission().ToString());
            return data;
        }

        public static Dictionary<string, string> GetDataGroupECO(EconomyContext context, EconomyTransaction transaction, bool full)
        {
            var data = new Dictionary<string, string>();
            
            ///Identify the subscription a player has - client driven hence can go as PLST and still be valid. Shows the player opted for a subscription
            var subscriptionPack = Calculator.ActiveSubscriptionPack();
            // subscr_pack is the only key in this group that is left out entirely instead of sent
            // empty.
            if (!string.IsNullOrEmpty(subscriptionPack))
            {
                data.Add("subscr_pack", subscriptionPack);
            }
            
            ///‘item_region”: Returns the region the item is in
            data.Add("item_region", Calculator.GetItemRegion(context.purchasedItemRef));
            
            ///‘source’: Source ID of the economy item - scenario based
            data.Add("source", context.sourceName == null ? string.Empty : context.sourceName);
      
            // Each branch must add the same keys, source_type, cur, amt, item, item_category and
            // unique_id, so the payload shape does not depend on the transaction kind. A
            // transaction outside these five cases omits them all.
            switch (transaction)
            {
                case EconomyTransaction.ReceiveItem:
                    ///source name - Scenario based
                    data.Add("source_type", context.sourceName == null ? string.Empty : context.sourceName);
                    
                    ///‘cur’: Null if scenario is not currency based, else it returns the type of currency / - Scenario based
                    data.Add("cur", string.Empty);
                    
                    ///‘amt’: Null if scenario is not currency based, else it returns the amount / - Scenario based
                    data.Add("amt", string.Empty);
                    
                    ///‘item’: Name of Item - Scenario based
                    data.Add("item", !full ? string.Empty : context.itemId);
                    
                    ///‘item_cat’: Return type of item ex: Weapon / - Scenario based
                    data.Add("item_category", !full ? string.Empty : context.itemCategoryId);
                    
                    ///'unique_id': Unique ID of the complete sync of transactions
                    data.Add("unique_id", Calculator.GetSINK_GUID(context.itemId));
                    // Receiving an item clears its sink GUID after reporting it, so the next sync
                    // group for that item starts with an empty id. Spend and use leave it in
                    // place.
                    Calculator.SetSINK_GUID(context.itemId, string.Empty);
                    break;
                case EconomyTransaction.SpendItem:
                    ///source name - Scenario based
                    data.Add("source_type", context.sourceName == null ? string.Empty : context.sourceName);
                    
                    ///‘cur’: Null if scenario is not currency based, else it returns the type of currency / - Scenario based
                    data.Add("cur", string.Empty);
                    
                    ///‘amt’: Null if scenario is not currency based, else it returns the amount / - Scenario based
                    data.Add("amt", string.Empty);
                    
                    ///‘item’: Name of Item - Scenario based
                    data.Add("item", !full ? string.Empty : context.itemId);
                    
                    ///‘item_cat’: Return type of item ex: Weapon / - Scenario based
                    data.Add("item_category", !full ? string.Empty : context.itemCategoryId);
                    
                    ///'unique_id': Unique ID of the complete sync of transactions
                    data.Add("unique_id", Calculator.GetSINK_GUID(context.itemId));
                    break;
                case EconomyTransaction.UseItem:
                    ///source name - Scenario based
                    data.Add("source_type", context.sourceName == null ? string.Empty : context.sourceName);
                    
                    data.Add("cur", string.Empty);
                    data.Add("amt", string.Empty);
                    
                    data.Add("item", !full ? string.Empty : context.itemId);
                    data.Add("item_category", !full ? string.Empty : context.itemCategoryId);
                    
                    ///'unique_id': Unique ID of the complete sync of transactions
                    data.Add("unique_id", Calculator.GetSINK_GUID(context.itemId));
                    break;
                case EconomyTransaction.ReceiveCurrency:
                    ///source name - Scenario based
                    data.Add("source_type", context.currencySource.ToString());
                    
                    ///‘cur’: Null if scenario is not currency based, else it returns the type of currency / - Scenario based
                    data.Add("cur", context.currencyType.id);
                    
                    ///‘amt’: Null if scenario is not currency based, else it returns the amount / - Scenario based
                    data.Add("amt", context.currencyAmount.ToString());
                    
                    // For currency received from a conversion, the converted item is reported, and
                    // it is reported even when full is false.
                    data.Add("item", context.currencySource == EventSource.Conversion ? context.itemId : string.Empty);
                    data.Add("item_category", context.currencySource == EventSource.Conversion ? context.itemCategoryId : string.Empty);
                    
                    ///'unique_id': Unique ID of the complete sync of transactions
                    data.Add("unique_id", Calculator.GetSINK_GUID(context.currencyType.id));
                    // The GUID is read by currencyType.id but cleared by currencyType.ToString(),
                    // so the two calls address the same entry only when those strings match.
                    Calculator.SetSINK_GUID(context.currencyType.ToString(), string.Empty);
                    break;
                case EconomyTransaction.SpendCurrency:
                    ///source name - Scenario based
                    data.Add("source_type", string.Empty);
                    
                    ///‘cur’: Null if scenario is not currency based, else it returns the type of currency / - Scenario based
                    data.Add("cur", context.currencyType.id);
                    
                    ///‘amt’: Null if scenario is not currency based, else it returns the amount / - Scenario based
                    data.Add("amt", context.currencyAmount.ToString());
                    
                    // item_category is also gated on itemId being empty, so a spend with no item
                    // sends both fields empty.
                    data.Add("item", !full || string.IsNullOrEmpty(context.itemId) ? string.Empty : context.itemId);
                    data.Add("item_category", !full || string.IsNullOrEmpty(context.itemId) ? string.Empty : context.itemCategoryId);
                    
                    ///'unique_id': Unique ID of the complete sync of transactions
                    data.Add("unique_id", Calculator.GetSINK_GUID(context.itemId));
                    break;  
            }
            
            data.Add("fuse_xp", string.Empty);
            
            data.Add("item_xp", string.Empty);

            data.Add("item_lvl", string.Empty);

            return data;
        }

        //mystery box
        public static Dictionary<string, string> GetDataGroupMB()
        {
            var data = new Dictionary<string, string>();
            data.Add("b_type", Calculator.GetMBoxType());
            data.Add("b_cont", Calculator.GetMBoxContent());
            return data;
        }

        public static Dictionary<string, string> GetDataGroupNAV()
        {
            var data = new Dictionary<string, string>();
            
            ///‘origin’: Button click event
            data.Add("origin", Calculator.GetOriginNavigation());

            ///’destination’:Name of scene or popup being navigated to
            data.Add("destination", Calculator.GetDestinationNavigation());
            return data;
        }

        public static Dictionary<string, string> GetDataGroupAD(Calculator.ADContext context)
        {
            var data = new Dictionary<string, string>();
            data.Add("ad_type", context.ad_type);
            data.Add("campaign_id", context.campaign_id);
            data.Add("ad_guid", context.ad_guid);
            return data;
        }
        
        // Weapon Upgrade System (WUS)
        public static Dictionary<string, string> GetDataGroupWUS()
        {
            var data = new Dictionary<string, string>();
            data.Add("cac", Calculator.WeaponUpgradeNodeTotalCount().ToString());
            data.Add("usguid", Calculator.GetWUS_USGUID());
            return data;
        }

        public static Dictionary<string, string> GetDataGroupSOC()
        {
            var data = new Dictionary<string, string>
            {
                {"socid1", Env.fb.credentials.id},
                {"socid2", string.Empty}
            };
            
            // Clan keys are merged in, and any key that duplicates socid1 or socid2 would make Add
            // throw.
            foreach (KeyValuePair<string, string> param in GetClanData())
            {
                data.Add(param.Key, param.Value);
            }

            return data;
        }
        
        private static Dictionary<string, string> GetClanData()
        {
            var data = new Dictionary<string, string>();

            if (Env.clan.rules.IsInClan())
            {
                string clanMemberRank = string.Empty;
                // An unlisted rank leaves clan_pos as an empty string.
                switch (Env.clan.rules.GetCurrentMember().rank)
                {
                    case ClanMemberState.Rank.Member:
                        clanMemberRank = "MEMBER";
                        break;
                    case ClanMemberState.Rank.Officer:
                        clanMemberRank = "OFFICER";
                        break;
                    case ClanMemberState.Rank.ClanLeader:
                        clanMemberRank = "LEADER";
                        break;
                }

                ClanState clanState = Env.clan.rules.GetClanState();

                var clanWarsEventId = Env.leaderboards.GetCurrentEventId(EventType.ClanWarsSeasonEvent);
                // The clan level found here is also the perk table index below, so it must be at
                // least 1.
                var clanLevel = Env.clan.rules.FindClanLevelByXp(clanState.exp, 1).level;
                
                data.Add("clan_id", Calculator.CreateClanId(clanState));
                data.Add("clan_name", Env.clan.rules.GetClanName());
                data.Add("clan_pos", clanMemberRank);
                data.Add("clan_map", clanState.clanInventory.GetEquippedBaseMap());
                data.Add("clan_policy", clanState.join_type.ToString());
                data.Add("clan_entr_lvl", clanState.min_level.ToString());
                data.Add("clan_entr_rnk", clanState.min_vp.ToString());
                data.Add("clan_members", clanState.members_count.ToString());
                data.Add("clan_bp", string.IsNullOrEmpty(clanWarsEventId) ? string.Empty : Calculator.GetClanTrophiesInSeason());
                data.Add("clan_lvl", clanLevel.ToString());
                data.Add("clan_xp", clanState.exp.ToString());
                data.Add("clan_event", clanWarsEventId);
                data.Add("clan_league", Env.leaderboards.GetCurrentEventTelbeToName(EventType.ClanWarsSeasonEvent));
                
                List<string> perks = Env.clan.rules.GetGameplayEffectsFromPerks();
                string healthKits = "0";
                string totalHP = "0";
                string drones = "0";
                string weaponDamage = "0";
                
                foreach (var perkId in perks)
                {
                    var gameplayEffectRef = Env.play.reference.Get<GameplayEffectRef>(perkId);
                    // valuesByLevel is indexed by clan level minus one, so level 1 reads entry 0.
                    // The value is scaled to a percent with at most two decimals: 0.125 becomes
                    // "12.5" and 0.1 becomes "10".
                    string value = string.Format("{0:0.##}", 100f * gameplayEffectRef.valuesByLevel[clanLevel - 1]);
                    
                    switch (gameplayEffectRef.type)
                    {
                        case GameplayEffectType.BetterDrone:
                            drones = value;
                            break;
                        case GameplayEffectType.BetterMedkit:
                            healthKits = value;
                            break;
                        case GameplayEffectType.BonusTotalHP:
                            totalHP = value;
                            break;
                        case GameplayEffectType.BonusWeaponDamage:
                            weaponDamage = value;
                            break;
                    }
                }
                
                // Field order is fixed as medkit, total HP, drone, weapon damage. Perks absent
                // from the clan stay "0", and a repeated perk type keeps the last value seen.
                data.Add("clan_perk", string.Format("[{0},{1},{2},{3}]", healthKits, totalHP, drones, weaponDamage));

                int totalBridges = Env.clan.rules.GetClanMaxBridgesCount();
                int placedBridges = Env.clan.defenderRules.CalculateBridgesOnMap();
                
                //  Total amount of bridges available for clan to place on the map
                data.Add("clan_ttl_br", totalBridges.ToString());
                
                //  Actual amount of placed bridges
                data.Add("clan_plc_br", placedBridges.ToString());
            }
            else
            {
                data.Add("clan_id", string.Empty);
                data.Add("clan_name", string.Empty);
                data.Add("clan_pos", string.Empty);
                data.Add("clan_map", string.Empty);
                data.Add("clan_policy", string.Empty);
                data.Add("clan_entr_lvl", string.Empty);
                data.Add("clan_entr_rnk", string.Empty);
                data.Add("clan_members", string.Empty);
                data.Add("clan_bp", string.Empty);
                data.Add("clan_lvl", string.Empty);
                data.Add("clan_xp", string.Empty);
                data.Add("clan_event", string.Empty);
                data.Add("clan_league", string.Empty);
                data.Add("clan_perk", string.Empty);
                data.Add("clan_ttl_br", string.Empty);
                data.Add("clan_plc_br", string.Empty);
            }

            data.Add("clan_cl", Env.play.rules.GetPersonalRules().GetContributionLevelRef().level.ToString());
            return data;
        }

        public static Dictionary<string, string> GetDataGroupAW()
        {
            var data = new Dictionary<string, string>();
            
            if (Env.clan.rules.IsInClan())
            {
                ClanState clanState = Env.clan.rules.GetClanState();
                
                ///Metric Data
                Zenmetor.ContractKiller3.Game.Server.LeaderboardInfo leaderboardInfo =
                    Env.leaderboards.GetCurrentEventLeaderboardinfo(EventType.ClanWarsSeasonEvent);

                string warId = Calculator.GetClanWarId();
                string currentClanId = Calculator.CreateClanId(clanState);
                string myClanId = Calculator.GetMyClanIdOnWar();
                // When the stored war belongs to a different clan than the current one, such as
                // after switching clans, the war id is blanked. This also blanks opp_wfail,
                // draw_flag and win_id below.
                if (!currentClanId.Equals(myClanId))
                {
                    warId = string.Empty;
                }
                data.Add("war_id", warId);
                data.Add("wwon", clanState.playedCW.ToString());
                data.Add("wfail", "0");
                data.Add("opp_al_id", Calculator.GetClanWarOppClanId());
                data.Add("opp_al_name", Calculator.GetClanWarOppClanName());
                data.Add("opp_map", Calculator.GetClanWarOppMap());
                data.Add("opp_al_lvl", Calculator.GetClanWarOppLvl());
                data.Add("opp_al_xp", Calculator.GetClanWarOppExp());
                data.Add("opp_al_bp", Calculator.GetClanWarOppTrophies());
                data.Add("opp_al_league", Calculator.GetClanWarLeague());
                data.Add("opp_wwon", Calculator.GetClanWarOppWWON());
                data.Add("opp_wfail", string.IsNullOrEmpty(warId) ? string.Empty : "0");
                data.Add("draw_flag", string.IsNullOrEmpty(warId) ? string.Empty : "0");
                data.Add("win_id", string.IsNullOrEmpty(warId) ? string.Empty : currentClanId);
                data.Add("utc_start", Calculator.GetClanWarStartTime());
                data.Add("utc_end", Calculator.GetClanWarEndTime());
                data.Add("mc_coords", Calculator.GetClanWarMyLastFightCoord());
                data.Add("wars_ttl", Calculator.GetMyPlayedTTLClanWars());
                data.Add("wars_cons", Calculator.GetMyPlayedConsClanWars());
                // clan_day counts whole days since the season leaderboard started, truncated, so 1
                // day 23 hours reports 1.
                data.Add("clan_day", leaderboardInfo == null ? string.Empty : (Env.serverTime.UtcNow - leaderboardInfo.start).Days.ToString());
                data.Add("clan_turn", Calculator.GetTurnsOnClanWar());
                data.Add("opp_ttl_br", Calculator.GetClanWarOppTtlBr());
                data.Add("opp_plc_br", Calculator.GetClanWarOppPlcBr());
                data.Add("opp_trap_lvl", Calculator.GetClanWarMyLastFightOppTraps());
                data.Add("opp_cell_br", Calculator.GetClanWarMyLastFightCellBridges());
            }
            else
            {
                data.Add("war_id", string.Empty);
                data.Add("wwon", string.Empty);
                data.Add("wfail", string.Empty);
                data.Add("opp_al_id", string.Empty);
                data.Add("opp_al_name", string.Empty);
                data.Add("opp_map", string.Empty);
                data.Add("opp_al_lvl", string.Empty);
                data.Add("opp_al_xp", string.Empty);
                data.Add("opp_al_bp", string.Empty);
                data.Add("opp_al_league", string.Empty);
                data.Add("opp_wwon", string.Empty);
                data.Add("opp_wfail", string.Empty);
                data.Add("draw_flag", string.Empty);
                data.Add("win_id", string.Empty);
                data.Add("utc_start", string.Empty);
                data.Add("utc_end", string.Empty);
                data.Add("wars_ttl", string.Empty);
                data.Add("wars_cons", string.Empty);
                data.Add("mc_coords", string.Empty);
                data.Add("clan_day", string.Empty);
                data.Add("clan_turn", string.Empty);
                data.Add("opp_ttl_br", string.Empty);
                data.Add("opp_plc_br", string.Empty);
                data.Add("opp_trap_lvl", string.Empty);
                data.Add("opp_cell_br", string.Empty);
            }
            
            var traps = Env.play.reference.GetAll<TrapRef>();
            data.Add("trap_lvl", Calculator.GetStringTrapsLevels(traps, Env.play.rules.GetTrapLevel));
            
            ///Gives result of the victory percent with player
            data.Add("tv_perc", string.Empty);
            
            return data;
        }

        public static Dictionary<string, string> GetErrorData(Services.OperationError error)
        {
            var data = new Dictionary<string, string>();
            var internetStatus = "unresolved";
            
            switch (Networking.connectionStatus)
            {
                // Offline is reported as "unknown", the same as an unknown connection status.
                case Networking.InternetConnectionStatus.Unknown:
                case Networking.InternetConnectionStatus.Offline:
                    internetStatus = "unknown";
                    break;
                case Networking.InternetConnectionStatus.WWAN:
                    internetStatus = "3G/edge";
                    break;
                case Networking.InternetConnectionStatus.WiFi:
                    internetStatus = "wifi";
                    break;
                // "none" is sent only for a status value outside the listed cases.
                default:
                    internetStatus = "none";
                    break;
            }
            data.Add("netw", internetStatus);
            data.Add("err", error.GetErrorPath());
            return data;
        }
    }
}
