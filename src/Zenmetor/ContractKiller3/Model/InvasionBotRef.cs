/*
 * Holds one invasion opponent's data and resolves its linked rows once the reference is loaded.
 * CacheReference maps every mission id to its MissionRef in list order. It also resolves the win
 * reward, which stays null when reward_id_win is empty. The lists start empty rather than null.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// An invasion opponent: the missions played against it, what finding and fighting it cost,
    /// when free fights come, and the points and reward it gives.
    /// </summary>
    public class InvasionBotRef : EntityRef
    {
        public List<InternedString> mission_ids = new List<InternedString>(0);
        public int energy_cost;
        public string find_currency;
        public List<int> find_prices = new List<int>(0);
        public List<int> free_fight = new List<int>(0);
        public float time_to_reset_fight_index_in_hours;
        public float time_to_reset_price_index_in_hours;
        public float time_to_give_free_in_hours;

        public InternedString reward_id_win;
        public string dropGroup_id;
        public int win_reward_points;
        public int lose_reward_points_per_rocketeer;
        public int lose_reward_points_per_sniper;
        public int lose_reward_points_per_recruit;
        public int lose_reward_points_per_merc;
        public int lose_reward_points_per_jugger;
        public int lose_reward_points_per_armored;
        public int lose_reward_points_per_boss;
        public int max_lose_reward_points;

        public string pvpIconPack;
        public string pvpIconPrefab;

        public List<MissionRef> missions = new List<MissionRef>(0);
        public RewardRef rewardRef;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // ConvertAll gives exactly one entry per id, in the same order as mission_ids; the
            // list is replaced, not appended to, so caching again rebuilds it.
            missions = mission_ids.ConvertAll(missionId => iReference.Get<MissionRef>(missionId));
            // An empty reward id short-circuits to null before any lookup is made.
            rewardRef = InternedString.IsNullOrEmpty(reward_id_win) ? null : iReference.Find<RewardRef>(reward_id_win);
        }
    }
}
