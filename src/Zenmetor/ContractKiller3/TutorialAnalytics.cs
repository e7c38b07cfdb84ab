/*
 * Tutorial progress steps are turned into analytics events here. Process looks up the prebuilt
 * StepData for a step in _steps and appends it to _delayedLogQueue. It then sends every queued
 * entry to Env.gameAnalytics.LogEvent, unless runtime analytics are disabled by the quality
 * settings while gameplay is running. In that case the entries wait until a later Process or
 * TryProcessQueue call flushes them in arrival order. Each event's payload is built only when it
 * is logged, from data groups chosen by the static step-classification switches, with four keys
 * then overwritten.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{

    public class TutorialAnalytics
    {
        /// <summary>
        /// Members take implicit sequential values from 0, so the trailing comments give
        /// checkpoints such as T1_FINISH = 7 and TCONT9_COMPLETED = 100. The level numbers in
        /// _steps repeat these values by hand, so inserting a member shifts every later value and
        /// the table's levels must be renumbered to match.
        /// </summary>
        public enum Step : int
        {
            TUTORIAL_STARTED = 0,
            T1_START, // 1
            T1_DRAG_CAMERA,
            T1_COVER_OUT,
            T1_ENEMY1_KILLED,
            T1_GET_COVER,
            T1_VICTORY,
            T1_FINISH, // 7
            TUI1_SELECT,
            TUI1_STORE,
            TUI1_BUY,
            TUI1_PLAY, // 11
            T2_START,
            T2_CHANGE_COVER,
            T2_WAVE1_KILLED,
            T2_MOVE_FORWARD,
            T2_VICTORY,
            T2_FINISH, // 17
            TUI2_PLAY, //18
            T3_START,
            T3_TARGET_TAGGED,
            T3_TARGET_KILLED,
            T3_VICTORY,
            T3_FINISH,
            TUI3_UPGRADE,
            TUI3_AMMO_CHOSEN,
            TUI3_BUY,
            TUI3_PLAY, // 27
            T4_START,
            T4_KNIFE_SELECTED1,
            T4_FIRST_GUARD_KILLED,
            T4_KNIFE_SELECTED2,
            T4_SECOND_GUARD_KILLED,
            T4_MOVED_FORWARD,
            T4_BOMB_PLANTED,
            T4_FINISH, // 35
            T5_START,
            T5_ROCKET,
            T5_FINISH, // 38
            TCHAL_START,
            TCHAL_FINISH, // 40
            TUI_TC_COLLECT,
            TUI_BASE_UPGRADE,
            TUI_BASE_UPGRADE_LVL,
            TUI_BASE_PURCHASE_LVL,
            TUI_PVP,
            TUI_PVP_FIND_OPPONENT,
            TUI_PVP_ATTACK, // 47
            TPVP_START,
            TPVP_FINISH, // 49
            /// <summary>
            /// The members after this one number from 51 upward and all use StepDataCompleted
            /// entries in _steps.
            /// </summary>
            TUTORIAL_COMPLETED, // 50
            
            // CONTINUOUS
            
            TCONT1_MEDKIT,
            TCONT1_MEDKIT_USED,
            TCONT2_TESLA,
            TCONT2_TESLA_USED,
            TCONT3_ZOOM,
            TCONT3_ZOOM_USED, // 56
            TCONT4_STICKY,
            TCONT4_STICKY_USED,
            TCONT5_ROCKETEER,
            TCONT5_ROCKETEER_AVOIDED,
            TCONT5_ROCKETEER_HIT,
            TCONT6_DRONE_UPGR,
            TCONT6_DRONE_INV,
            TCONT6_DRONE_EQUIP,
            TCONT6_DRONE_UPGRADE,
            TCONT6_DRONE_ADD,
            TCONT6_DRONE_FUSE,
            TCONT6_DRONE_TC,
            TCONT7_ROB_START,
            TCONT7_ROB_ELITE_TAP,
            TCONT7_ROB_ELITE_CONTR,
            TCONT7_ROB_MISS_DETAILS,
            TCONT7_ROB_MISS_START,
            TCONT7_ROB_COMPL, // 74
            TCONT8_EVO_START,
            TCONT8_EVO_AR_EVO,
            TCONT8_EVO_AR_FREE,
            TCONT8_EVO_AR_TECH,
            TCONT8_EVO_AR_OK,
            TCONT8_EVO_AR_BACK,
            TCONT8_EVO_ENEMY,
            TCONT8_EVO_ENEMY_OK,
            TCONT8_EVO_M1_START,
            TCONT8_EVO_M1_COMPL,
            TCONT8_EVO_COMPL,
            TCONT9_STARTED, 
            TCONT9_TAP_BASE,
            TCONT9_TAP_MDU,
            TCONT9_TAP_WAREHOUSE,
            TCONT9_TAP_STATS,
            TCONT9_TAP_STATS_CONT,
            TCONT9_TAP_BACK_MDU,
            TCONT9_TAP_EQUIP,
            TCONT9_TAP_BACK_MDU2,
            TCONT9_TAP_STORE,
            TCONT9_TAP_LIMITED,
            TCONT9_TAP_MB,
            TCONT9_TAP_MB_STOP,
            TCONT9_TAP_CLAIM,
            TCONT9_COMPLETED, // 100
        }
        
        /// <summary>
        /// All state comes from the field initializers, so each instance gets its own queue and its
        /// own step table.
        /// </summary>
        public TutorialAnalytics()
        {
        }
        
        /// <summary>
        /// Precondition: the step must have an entry in _steps. Otherwise Find yields null, the
        /// null is queued, and Log throws when it reads the entry's fields, now or at a later
        /// flush.
        /// </summary>
        public void Process(Step step)
        {
            // Find scans the list linearly and returns the first entry whose step matches. The
            // same StepData object is returned every time that step is processed.
            var data = _steps.Find(s => s.step == step);
            // The entry is queued before the suppression check, so a step reported while logging
            // is held back is kept rather than dropped.
            _delayedLogQueue.Add(data);
            
            // Both conditions must hold to defer. For example, with runtime analytics disabled but
            // no gameplay running, the queue is flushed at once.
            if( Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics  && Env.flags.Has (EnvFlags.GameplayRunning) )
                return;

            // Older deferred entries are sent before the step just added, so events keep the order
            // in which Process received them.
            foreach(var nextData in _delayedLogQueue)
            {
                Log(nextData);
            }
            
            // Clearing happens only after the loop, because the list cannot be modified during
            // foreach. If Log throws partway through, nothing is cleared, and entries already sent
            // are sent again on the next flush.
            _delayedLogQueue.Clear();
        }
        
        /// <summary>
        /// Flushes the queue without the quality and gameplay checks that Process applies, so the
        /// caller decides when sending is acceptable. An empty queue does nothing.
        /// </summary>
        public void TryProcessQueue()
        {
            if (_delayedLogQueue != null && _delayedLogQueue.Count > 0)
            {
                foreach(var nextData in _delayedLogQueue)
                {
                    Log(nextData);
                }
                
                _delayedLogQueue.Clear();
            }
        }
        
        /// <summary>
        /// True only for the three steps numbered 47 to 49. This selects the full form of the PVP
        /// data group in GetSpecificData.
        /// </summary>
        static private bool IsTutorialStepWithFullPVPAnalytic(Step step)
        {
            switch (step)
            {
                case Step.TUI_PVP_ATTACK:
                case Step.TPVP_START:
                case Step.TPVP_FINISH:
                    return true;
                
                default:
                    return false;
            }
        }



        /// <summary>
        /// True for the victory and finish steps of the missions and for TPVP_FINISH. T4 and T5
        /// appear only through their FINISH members, and TCHAL_FINISH is also included. This
        /// selects the full custom data group.
        /// </summary>
        static private bool IsTutorialStepWithFullCustomAnalytic(Step step)
        {
            switch (step)
            {                
                case Step.T2_VICTORY:
                case Step.T2_FINISH:
                case Step.T3_VICTORY:
                case Step.T3_FINISH:
                case Step.T4_FINISH:
                case Step.T5_FINISH:
                case Step.TCHAL_FINISH:                              
                case Step.T1_VICTORY:
                case Step.T1_FINISH:
                case Step.TPVP_FINISH:
                    return true;
                
                default:
                    return false;
            }
        }
  

        /// <summary>
        /// The logic is inverted: the listed steps return false and everything else returns true.
        /// Here the list is the TUI menu steps plus TUTORIAL_STARTED and TUTORIAL_COMPLETED. For
        /// example, T1_START gives true, TUI1_BUY gives false, and every TCONT step gives true.
        /// </summary>
        static private bool IsTutorialStepWithMissionAnalytic(Step step)
        {
            switch (step)
            {
                case Step.TUTORIAL_STARTED:
                case Step.TUI1_SELECT:
                case Step.TUI1_STORE:
                case Step.TUI1_BUY:
                case Step.TUI1_PLAY:                
                case Step.TUI2_PLAY:
                case Step.TUI3_UPGRADE:
                case Step.TUI3_AMMO_CHOSEN:
                case Step.TUI3_BUY:
                case Step.TUI3_PLAY:
                case Step.TUI_TC_COLLECT:
                case Step.TUI_BASE_UPGRADE:
                case Step.TUI_BASE_UPGRADE_LVL:
                case Step.TUI_BASE_PURCHASE_LVL:
                case Step.TUI_PVP:
                case Step.TUI_PVP_FIND_OPPONENT:
                case Step.TUI_PVP_ATTACK:
                case Step.TUTORIAL_COMPLETED:
                    return false;
                
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// Also inverted: the start steps, the menu steps, TPVP_START and the two tutorial
        /// boundaries return false. All others return true, for example T1_DRAG_CAMERA and
        /// TPVP_FINISH.
        /// </summary>
        static private bool IsTutorialStepWithFullCustomWeaponAnalytic(Step step)
        {
            switch (step)
            {
                case Step.TUTORIAL_STARTED:
                case Step.T1_START:
                    
                case Step.TUI1_SELECT:
                case Step.TUI1_STORE:
                case Step.TUI1_BUY:
                case Step.TUI1_PLAY:

                case Step.T2_START:
                case Step.TUI2_PLAY:

                case Step.T3_START:
                case Step.TUI3_UPGRADE:
                case Step.TUI3_AMMO_CHOSEN:
                case Step.TUI3_BUY:
                case Step.TUI3_PLAY:
                
                case Step.T4_START:

                case Step.T5_START:
                
                case Step.TCHAL_START:
                case Step.TUI_TC_COLLECT:
                case Step.TUI_BASE_UPGRADE:
                case Step.TUI_BASE_UPGRADE_LVL:
                case Step.TUI_BASE_PURCHASE_LVL:
                case Step.TUI_PVP:
                case Step.TUI_PVP_FIND_OPPONENT:
                case Step.TUI_PVP_ATTACK:
                case Step.TPVP_START:
                
                case Step.TUTORIAL_COMPLETED:
                    return false;
                
                default:
                    return true;
            }
        }

        /// <summary>
        /// The event uses st2 as its subtype, the enum name, the value (always 0) and the step's
        /// level. GetData runs here rather than in Process, so a deferred entry reports the data
        /// groups as they are at flush time.
        /// </summary>
        private void Log(StepData data)
        {            
            Env.gameAnalytics.LogEvent(
                                        "PROG", data.st2, 
                                        null, data.name, 
                                        data.value, data.level,
                                        data.GetData(), true);
        }
        
        /// <summary>
        /// Replaces the value when the key already exists and adds it otherwise, so repeated calls
        /// never throw on duplicates. A null key makes Dictionary throw ArgumentNullException.
        /// </summary>
        static void ChangeJSONForKey(Dictionary<string, string> data, string key, string newValue)
        {
            if( data.ContainsKey(key) )
                data.Remove(key);

            data.Add(key, newValue);
        }
        
        /// <summary>
        /// Holds one step's fixed event fields. Its fields are readonly, and a single instance per
        /// step is created in _steps and reused, so the same object can appear in the queue more
        /// than once.
        /// </summary>
        private class StepData
        {
            public StepData(string __st2, Step __step, int __level)
            {
                _st2 = __st2;
                _step = __step;
                _name = _step.ToString();
                _level = __level;
                _value = 0;
            }
            
            /// <summary>
            /// A public non-virtual entry point that dispatches to the overridable GetSpecificData.
            /// Log therefore gets the subclass payload for StepDataCompleted entries.
            /// </summary>
            public Dictionary<string, string> GetData()
            {
                return GetSpecificData();
            }
   
            protected virtual Dictionary<string, string> GetSpecificData()
            {
                // Each classification switch passes its result to the matching group getter. The
                // NAV, AB, SOC, AW and deep-link groups are requested for every step without a
                // flag.
                var dataGroupsForMerge =
                    Services.GameAnalytics.Merge(
                                Analytics.Data.GetDataGroupPLST (TutorialAnalytics.IsTutorialStepWithMissionAnalytic(step)),
                                Analytics.Data.GetDataGroupCUW (TutorialAnalytics.IsTutorialStepWithFullCustomWeaponAnalytic(step)),
                                Analytics.Data.GetDataGroupPVP (TutorialAnalytics.IsTutorialStepWithFullPVPAnalytic(step)),
                                Analytics.Data.GetDataGroupCPLST (TutorialAnalytics.IsTutorialStepWithFullCustomAnalytic(step)),
                                Analytics.Data.GetDataGroupNAV (), Analytics.Data.GetDataGroupAB (), Analytics.Data.GetDataGroupSOC (), Analytics.Data.GetDataGroupAW (),
                                Env.gameAnalytics.deepLinking.GetDataGroupDL()
                                );
                
				// The level is padded to at least three digits and joined to the enum name. Level
				// 7 with T1_FINISH gives "007_T1_FINISH", and level 100 gives
				// "100_TCONT9_COMPLETED".
				ChangeJSONForKey(dataGroupsForMerge, "tid", String.Format("{0:000}_{1}", _level, _name));
                // Done after the merge, so these four keys have these values whatever the merged
                // groups contained.
                ChangeJSONForKey(dataGroupsForMerge, "mt", "Tutorial");
                ChangeJSONForKey(dataGroupsForMerge, "mid", _name);		    
				// Every step reports the same fixed tier string.
				ChangeJSONForKey(dataGroupsForMerge, "tier", "00");
				return dataGroupsForMerge;
            }
			
            public Step step       { get {return _step;}}            
            public string st2      { get {return _st2;}}
            public string name     { get {return _name;}}
            public int level       { get {return _level;}}
            /// <summary>
            /// Always 0, because the constructor sets it and no other code writes it.
            /// </summary>
            public int value       { get {return _value;}}
            
            private readonly Step _step;
            private readonly string _st2;            
            private readonly string _name;
            private readonly int _level;
            private readonly int _value;
        }
        
        /// <summary>
        /// Used for every step in _steps except TUTORIAL_STARTED and TUTORIAL_COMPLETED. It fixes
        /// the subtype to "TUTORIAL_STEP_COMPLETED" while keeping each step's own level and name.
        /// </summary>
        private class StepDataCompleted : StepData
        {
            public StepDataCompleted(Step __step, int __level) : base("TUTORIAL_STEP_COMPLETED", __step, __level)
            {}
            
            protected override Dictionary<string, string> GetSpecificData()
            {
                // The base payload, with tid, mt, mid and tier already set, is merged again with
                // the WUS and AB groups. Whether those four keys keep their values therefore
                // depends on how Merge resolves a key present in more than one group.
                return Services.GameAnalytics.Merge(base.GetSpecificData(), Analytics.Data.GetDataGroupWUS(), Analytics.Data.GetDataGroupAB());
            }
        }
        
        /// <summary>
        /// Holds references to the shared StepData entries from _steps. Process adds one entry per
        /// call, and an entry leaves only when a flush completes.
        /// </summary>
        private List<StepData> _delayedLogQueue = new List<StepData>();
        /// <summary>
        /// There is one entry per Step member, and each level equals that member's numeric value.
        /// Find returns the first match, so a duplicated step would hide any later entry for it.
        /// </summary>
        private List<StepData> _steps = new List<StepData>()
            {
            new StepData("TUTORIAL_STARTED", Step.TUTORIAL_STARTED, 0),
            
            new StepDataCompleted(Step.T1_START, 1),
            new StepDataCompleted(Step.T1_DRAG_CAMERA, 2),
            new StepDataCompleted(Step.T1_COVER_OUT, 3),
            new StepDataCompleted(Step.T1_ENEMY1_KILLED, 4),
            new StepDataCompleted(Step.T1_GET_COVER, 5),
            new StepDataCompleted(Step.T1_VICTORY, 6),
            new StepDataCompleted(Step.T1_FINISH, 7),
            
            new StepDataCompleted(Step.TUI1_SELECT, 8),
            new StepDataCompleted(Step.TUI1_STORE, 9),
            new StepDataCompleted(Step.TUI1_BUY, 10),
            new StepDataCompleted(Step.TUI1_PLAY, 11),
            
            new StepDataCompleted(Step.T2_START, 12),
            new StepDataCompleted(Step.T2_CHANGE_COVER, 13),
            new StepDataCompleted(Step.T2_WAVE1_KILLED, 14),
            new StepDataCompleted(Step.T2_MOVE_FORWARD, 15),
            new StepDataCompleted(Step.T2_VICTORY, 16),
            new StepDataCompleted(Step.T2_FINISH, 17),
            new StepDataCompleted(Step.TUI2_PLAY, 18),
            
            new StepDataCompleted(Step.T3_START, 19),
            new StepDataCompleted(Step.T3_TARGET_TAGGED, 20),
            new StepDataCompleted(Step.T3_TARGET_KILLED, 21),
            new StepDataCompleted(Step.T3_VICTORY, 22),
            new StepDataCompleted(Step.T3_FINISH, 23),
            new StepDataCompleted(Step.TUI3_UPGRADE, 24),
            new StepDataCompleted(Step.TUI3_AMMO_CHOSEN, 25),
            new StepDataCompleted(Step.TUI3_BUY, 26),
            new StepDataCompleted(Step.TUI3_PLAY, 27),
            
            new StepDataCompleted(Step.T4_START, 28),
            new StepDataCompleted(Step.T4_KNIFE_SELECTED1, 29),
            new StepDataCompleted(Step.T4_FIRST_GUARD_KILLED, 30),
            new StepDataCompleted(Step.T4_KNIFE_SELECTED2, 31),
            new StepDataCompleted(Step.T4_SECOND_GUARD_KILLED, 32),
            new StepDataCompleted(Step.T4_MOVED_FORWARD, 33),
            new StepDataCompleted(Step.T4_BOMB_PLANTED, 34),
            new StepDataCompleted(Step.T4_FINISH, 35),
            
            new StepDataCompleted(Step.T5_START, 36),
            new StepDataCompleted(Step.T5_ROCKET, 37),
            new StepDataCompleted(Step.T5_FINISH, 38),
            
            new StepDataCompleted(Step.TCHAL_START, 39),
            new StepDataCompleted(Step.TCHAL_FINISH, 40),
            new StepDataCompleted(Step.TUI_TC_COLLECT, 41),
            new StepDataCompleted(Step.TUI_BASE_UPGRADE, 42),
            new StepDataCompleted(Step.TUI_BASE_UPGRADE_LVL, 43),
            new StepDataCompleted(Step.TUI_BASE_PURCHASE_LVL, 44),
            new StepDataCompleted(Step.TUI_PVP, 45),
            new StepDataCompleted(Step.TUI_PVP_FIND_OPPONENT, 46),
            new StepDataCompleted(Step.TUI_PVP_ATTACK, 47),
            new StepDataCompleted(Step.TPVP_START, 48),
            new StepDataCompleted(Step.TPVP_FINISH, 49),
            new StepData("TUTORIAL_COMPLETED", Step.TUTORIAL_COMPLETED, 50),
            

            new StepDataCompleted(Step.TCONT1_MEDKIT, 51),
            new StepDataCompleted(Step.TCONT1_MEDKIT_USED, 52),
            new StepDataCompleted(Step.TCONT2_TESLA, 53),
            new StepDataCompleted(Step.TCONT2_TESLA_USED, 54),
            new StepDataCompleted(Step.TCONT3_ZOOM, 55),
            new StepDataCompleted(Step.TCONT3_ZOOM_USED, 56),
            new StepDataCompleted(Step.TCONT4_STICKY, 57),
            new StepDataCompleted(Step.TCONT4_STICKY_USED, 58),
            new StepDataCompleted(Step.TCONT5_ROCKETEER, 59),
            new StepDataCompleted(Step.TCONT5_ROCKETEER_AVOIDED, 60),
            new StepDataCompleted(Step.TCONT5_ROCKETEER_HIT, 61),
            new StepDataCompleted(Step.TCONT6_DRONE_UPGR, 62),
            new StepDataCompleted(Step.TCONT6_DRONE_INV, 63),
            new StepDataCompleted(Step.TCONT6_DRONE_EQUIP, 64),
            new StepDataCompleted(Step.TCONT6_DRONE_UPGRADE, 65),
            new StepDataCompleted(Step.TCONT6_DRONE_ADD, 66),
            new StepDataCompleted(Step.TCONT6_DRONE_FUSE, 67),
            new StepDataCompleted(Step.TCONT6_DRONE_TC, 68),
            new StepDataCompleted(Step.TCONT7_ROB_START, 69),
            new StepDataCompleted(Step.TCONT7_ROB_ELITE_TAP, 70),
            new StepDataCompleted(Step.TCONT7_ROB_ELITE_CONTR, 71),
            new StepDataCompleted(Step.TCONT7_ROB_MISS_DETAILS, 72),
            new StepDataCompleted(Step.TCONT7_ROB_MISS_START, 73),
            new StepDataCompleted(Step.TCONT7_ROB_COMPL, 74),
            new StepDataCompleted(Step.TCONT8_EVO_START, 75),
            new StepDataCompleted(Step.TCONT8_EVO_AR_EVO, 76),
            new StepDataCompleted(Step.TCONT8_EVO_AR_FREE, 77),
            new StepDataCompleted(Step.TCONT8_EVO_AR_TECH, 78),
            new StepDataCompleted(Step.TCONT8_EVO_AR_OK, 79),
            new StepDataCompleted(Step.TCONT8_EVO_AR_BACK, 80),
            new StepDataCompleted(Step.TCONT8_EVO_ENEMY, 81),
            new StepDataCompleted(Step.TCONT8_EVO_ENEMY_OK, 82),
            new StepDataCompleted(Step.TCONT8_EVO_M1_START, 83),
            new StepDataCompleted(Step.TCONT8_EVO_M1_COMPL, 84),
            new StepDataCompleted(Step.TCONT8_EVO_COMPL, 85),
            new StepDataCompleted(Step.TCONT9_STARTED, 86),
            new StepDataCompleted(Step.TCONT9_TAP_BASE, 87),
            new StepDataCompleted(Step.TCONT9_TAP_MDU, 88),
            new StepDataCompleted(Step.TCONT9_TAP_WAREHOUSE, 89),
            new StepDataCompleted(Step.TCONT9_TAP_STATS, 90),
            new StepDataCompleted(Step.TCONT9_TAP_STATS_CONT, 91),
            new StepDataCompleted(Step.TCONT9_TAP_BACK_MDU, 92),
            new StepDataCompleted(Step.TCONT9_TAP_EQUIP, 93),
            new StepDataCompleted(Step.TCONT9_TAP_BACK_MDU2, 94),
            new StepDataCompleted(Step.TCONT9_TAP_STORE, 95),
            new StepDataCompleted(Step.TCONT9_TAP_LIMITED, 96),
            new StepDataCompleted(Step.TCONT9_TAP_MB, 97),
            new StepDataCompleted(Step.TCONT9_TAP_MB_STOP, 98),
            new StepDataCompleted(Step.TCONT9_TAP_CLAIM, 99),
            new StepDataCompleted(Step.TCONT9_COMPLETED, 100),
        };
    }

} // namespace Zenmetor.ContractKiller3
