/*
 * Derives a player's personal contribution level from the contribution XP stored in game state. It
 * compares that XP against level references from the reference data, keyed by level number. The
 * matched level supplies the maximum bridges count. Added XP may be negative, and the stored total
 * is held at zero or above.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System.Linq;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class PersonalRules
    {
        protected readonly PlayRules _playRules;

        public PersonalRules(PlayRules playRules)
        {
            _playRules = playRules;
        }

        public Model.IReference reference { get { return _playRules.reference; } }

        public long GetContributionXP()
        {
            return _playRules.gameState.contribExp;
        }
        
        public PersonalContributionLevelRef GetContributionLevelRef()
        {
            return FindContributionLevelByXp(GetContributionXP(), 0);
        }
        
        /// <summary>
        /// ToDictionary throws if two level references share the same level number.
        /// </summary>
        public virtual Dictionary<int, PersonalContributionLevelRef> GetContributionLevelRefs()
        {
            return _playRules.reference.GetAll<PersonalContributionLevelRef>().ToDictionary(c => c.level);
        }

        public virtual PersonalContributionLevelRef GetMaxLevelRef()
        {
            var maxLevel = _playRules.reference.GetAll<PersonalContributionLevelRef>().Max(c => c.level);
            return GetContributionLevelRefs()[maxLevel];
        }
   
        /// <summary>
        /// Walks the levels upward from startingLevel and returns the last one whose xp_req does
        /// not exceed xp. If the first level already needs more, it returns null, and if every
        /// level is reached it returns the max. With requirements 0, 100 and 250, an xp of 120
        /// gives level 1. Every level from startingLevel to the max must exist, or the lookup
        /// throws.
        /// </summary>
        public PersonalContributionLevelRef FindContributionLevelByXp(long xp, int startingLevel)
        {
            var res = (PersonalContributionLevelRef) null;
            var lastRes = (PersonalContributionLevelRef) null;
            var maxLevel = GetMaxLevelRef().level;
            var dict = GetContributionLevelRefs();
            for(int i = startingLevel; i <= maxLevel; ++i)
            {
                res = dict[i];
                if (res.xp_req > xp)
                    return lastRes;
                lastRes = res;
            }

            return res;
        }
        
        /// <summary>
        /// Negative XP subtracts, and the total is clamped at 0.
        /// </summary>
        public bool AddPersonalContributionXP(long xp)
        {
            bool isLevelUp = false;

            _playRules.gameState.contribExp += xp;
            if(_playRules.gameState.contribExp < 0)
                _playRules.gameState.contribExp = 0;

            return isLevelUp;
        }

        /// <summary>
        /// Gives 0 when the player has not reached any contribution level.
        /// </summary>
        public int GetMaxBridgesCount()
        {
            var levelRef = GetContributionLevelRef();
            return levelRef == null ? 0 : levelRef.maxBridgesCount;
        }

        public int GetMaxBridgesCountByContribExp(long exp)
        {
            var levelRef = FindContributionLevelByXp(exp, 0);
            return levelRef == null ? 0 : levelRef.maxBridgesCount;
        }
    }
}
