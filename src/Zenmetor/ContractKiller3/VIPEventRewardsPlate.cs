/*
 * A VIP event reward plate for a list of store items. It fills the shared plate fields, then
 * builds the item list from the prefab.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventRewardsPlate :VIPEventRewardPlate
    {
        public EventRewards VIPEventRewards;
        public GameObject PlatePrefab;

        public void Init(IList<StoreItemRef> items, bool obtained, string badgeLid, long hc, UIScrollView scrollView)
        {
            Init(obtained, badgeLid, hc, scrollView);
            VIPEventRewards.Init(items, false, PlatePrefab);
        }
    }
}
