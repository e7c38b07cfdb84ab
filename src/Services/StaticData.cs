/*
 * Holds session flags and values shared across screens. Init resets them on StartUp and on Restart
 * and reads the leaderboard size from reference data.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{   
    public class StaticData : Service
    {
        public bool LastMissionCompleted;
        public bool LastMissionIsEndless;
        public bool MapChangesShowed;
        public bool RateMeShowed;
        public bool NewAttackBattleLogShowed;
        public bool FirstMailsAfterLaunch;
        public Type StartScreenType;
        public Action StartScreenAction;
        public string OpponentName;
        public int MaxPlayersInLeaderboard;

        public StaticData()
        {
        }

        /// <summary>
        /// LastMissionIsEndless, StartScreenType and StartScreenAction are not reset here, so they
        /// survive Restart.
        /// </summary>
        private void Init()
        {
            LastMissionCompleted = false;
            MapChangesShowed = false;
            RateMeShowed = false;
            OpponentName = null;
            NewAttackBattleLogShowed = false;
            FirstMailsAfterLaunch = true;
            // Reads reference data, so the reference must be loaded before StartUp or Restart
            // runs.
            MaxPlayersInLeaderboard = RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries");
        }

        public override void StartUp()
        {
            base.StartUp();
            Init();
        }

        public void Restart()
        {
            Init();
        }
    }
}
