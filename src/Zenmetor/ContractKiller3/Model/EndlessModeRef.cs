/*
 * Endless mode settings; caching resolves reward, chase item and ticket ids into objects, while
 * combos arrive separately through AddCombo, called by each ComboRef as it is cached.
 */
using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class EndlessModeRef : EntityRef
    {
        public int checkPointFloor;
        public string leaderboardName;
        public List<string> reward_ids;
        public string chaseItemsId;
        public ChaseItemsRef chaseItems { get; private set; }

        public List<string> ticketIds = new List<string>();
        public DateTime earlyUnlockEnd;

        public List<ScoreRewardRef> rewards = new List<ScoreRewardRef>();
        public List<ComboRef> combo = new List<ComboRef>();
        public List<TicketRef> tickets = new List<TicketRef>();

        public int maxCombo
        {
            get
            {
                // Counts the combos added, so the maximum is the number of ComboRefs, not the
                // highest comboLevel value.
                return combo.Count;
            }
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // reward_ids must be non-null here, since a foreach over null throws.
            foreach (string rewardId in reward_ids)
            {
                ScoreRewardRef scoreRewardRef = iReference.Find<ScoreRewardRef>((InternedString) rewardId);
                rewards.Add(scoreRewardRef);
            }

            // Sorted ascending by score, so rewards with scores 500, 100, 300 end up as 100, 300,
            // 500.
            rewards.Sort((x, y) => x.score.CompareTo(y.score));

            // A null or empty chaseItemsId leaves chaseItems null.
            if (!String.IsNullOrEmpty(chaseItemsId))
            {
                chaseItems = iReference.Get<ChaseItemsRef>((InternedString) chaseItemsId);
            }

            for (int i = 0; i < ticketIds.Count; i++)
            {
                tickets.Add(iReference.Get<TicketRef>((InternedString) ticketIds[i]));
            }
        }

        public void AddCombo(ComboRef comboRef)
        {
            combo.Add(comboRef);
            // Re-sorted on each add, so the list stays ordered by comboLevel whatever order combos
            // are cached in.
            combo.Sort((c1, c2) => c1.comboLevel.CompareTo(c2.comboLevel));
        }
    }
}
