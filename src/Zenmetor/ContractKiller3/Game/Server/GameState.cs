/*
 * Serializable root of one player's saved state, gathering inventory, player data, settings,
 * tutorial, PvP, invasion, duel, endless mode, subscription and clan fields in one object. Field
 * initializers give most collections and nested data objects a non-null starting value.
 * subscriptions and skinsAddedBySubscriptions have no initializer and stay null until the factory
 * assigns them. GameStateFactory builds a new player's state from these defaults and then
 * overwrites many of the fields.
 */
using System;

using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game;

using Zenmetor.ContractKiller3.Game.Server;

using Zenmetor.ContractKiller3.Model;



namespace Zenmetor.ContractKiller3.Game.Server
{
    [System.Serializable]
    public class GameState
    {
        /// <summary>
        /// Stamped from GameStateFactory.GameStateVersion when the factory creates a state.
        /// </summary>
        public string version;
        public InventoryData Inventory = new InventoryData();
        public PlayerData PlayerData = new PlayerData();
        /// <summary>
        /// A capacity of 0 only sets the starting allocation; entries can still be added later.
        /// </summary>
        public Dictionary<string, int> trapLevels = new Dictionary<string, int>(0);
        public GameSettingsData gameSettingsData = new GameSettingsData();
        public string nickname;
        public bool nicknameChanged;
        public int pvpWinPoints;
        public int AP;
        public int consecutiveWins;
        public int consecutivePvpFinds;
        public int consecutiveWinsRegularPVP;
        public int loseCount;
        public long boostsActive;
        public int purchasedInvasionCount;
        public int freeInvasionWaitingIndex;
        public int pvpDuringInvasionCount;
        public bool nextInvasionWillBeFree;
        public DateTime lastRequestTime;
        public string ActiveMissionID;
        /// <summary>
        /// A new state starts with an empty invasion mission id and DateTime.MinValue as its start
        /// time.
        /// </summary>
        public string ActiveInvasionMissionID = string.Empty;
        public DateTime StartInvasionMissionTime = DateTime.MinValue;
        public string LastPlayedMissionID;
        public BragData BragData = new BragData();
        public bool RatedOrDenied;
        public List<string> doubleRewardCVAMissions = new List<string>(0);
        public List<RevengedMailData> RevengedMails = new List<RevengedMailData>(0);
        public List<RevengedMailData> ChallengeRevengedMails = new List<RevengedMailData>(0);
        public List<WatchdogItem> WatchdogItems = new List<WatchdogItem>(0);
        public TutorialData TutorialData = new TutorialData();
        public IAPRewardsData IAPRewards = new IAPRewardsData();
        public List<string> facebookIDs = new List<string>(0);
        public DuelData ActiveDuelData;
        public bool IsDuelAllIn;
        public ChallengeDuelData ActiveChallengeDuelData;
        public bool isFullEngergyCVAViewed;
        public bool DroneTutorialCompleted;
        public bool SupportDroneTutorialCompleted;
        public EliteModeTutorialState EliteModeTutorialState;
        public MDUTutorialState MDUTutorialState;
        public string globalChatChannelName;
        public string PvPBot;
        /// <summary>
        /// Nullable; the factory sets it to null for a new player.
        /// </summary>
        public DateTime? SubsStartHcAddTime;
        public long SubsHcTotalAmount;
        public bool PushNotificationsPrized;
        /// <summary>
        /// new DateTime() equals DateTime.MinValue, the same value the other timestamps here use
        /// explicitly.
        /// </summary>
        public DateTime lastPushNotificationTime = new DateTime();
        public DateTime lastContributionTime;
        public long contributedToday;
        public int dailyLimitResetsCount;
        public long contribExp;
        public long endlessModeScoreFromLastCheckpoint;
        public int endlessModeFloorFromLastCheckpoint;
        public DateTime endlessModeCheckpointPassageTime = DateTime.MinValue;
        public long endlessModeHiScore;
        public string endlessModeLeaderboard = string.Empty;
        public Dictionary<int, long> endlessModeHiScorePerFloor = new Dictionary<int, long>(0);
        /// <summary>
        /// Starts at -1, which is not a valid list index.
        /// </summary>
        public int endlessModeCurrentRewardIndex = -1;
        /// <summary>
        /// No initializer, so it is null until GameStateFactory.CreateSubscriptionsData gives it an
        /// empty list; skinsAddedBySubscriptions works the same way.
        /// </summary>
        public List<SubscriptionState> subscriptions;
        public bool subscriptionsBoth;
        public long videoRewardBonusPercent;
        public int maxEnergyBonus;
        public int instantUpgrades;
        public int endlessMode;
        public int endlessFFW;
        public List<string> skinsAddedBySubscriptions;
        /// <summary>
        /// CreateEmpty assigns this same value again.
        /// </summary>
        public DateTime lastClanLeaveTime = DateTime.MinValue;
        public int pvpRating;
    }
}
