/*
 * Reward row for a range of places. It sets up the base place label and colors, then fills the
 * reward list from the given items using a reward plate prefab loaded by path.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Plate with rewards for a range of places.
    /// </summary>
    public class PVPEventRewardsPlate : PVPEventPlaceRewardPlate
    {
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlate";

        public EventRewards PVPEventRewards = null;
        public List<Color> RewardColors;

        /// <summary>
        /// Initialize plate
        /// </summary>
        public void Init(List<StoreItemRef> items, long placeFrom, long placeTo, PVPEventPlaceRewardPlate.State eventState, UIScrollView scrollView)
        {
            Init(placeFrom, placeTo, eventState, scrollView);
            int colorIndex = (int)eventState;
            // A state with a matching reward color passes it on; otherwise the overload without a
            // color is used.
            if (RewardColors != null && RewardColors.Count >= colorIndex + 1)
            {
                PVPEventRewards.Init(items, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject, RewardColors[colorIndex]);
            }
            else
            {
                PVPEventRewards.Init(items, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            }
        }
    }
}
