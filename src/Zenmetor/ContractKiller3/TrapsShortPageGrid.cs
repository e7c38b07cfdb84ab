using System;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// A player's traps, one short plate for each trap sold in the store, at the player's level
    /// of it (0, shadowed, when not owned).
    /// </summary>
    public class TrapsShortPageGrid : MonoBehaviour
    {
        public UIGrid Grid;

        /// <summary>
        /// A player with no traps.
        /// </summary>
        public void Init()
        {
            Init(trapId => 0);
        }

        public void Init(IUserProfileData profileData)
        {
            Init(profileData.GetTrapLevel);
        }

        void Init(Func<string, int> getTrapLevel)
        {
            Grid.transform.DestroyChildren();
            foreach (StoreItemRef storeItem in Env.play.reference.GetAll<StoreItemRef>().Where(s => s.item is TrapRef))
            {
                TrapItemShortPage plate = TrapItemShortPage.Create();
                Utils.PlaceUnder(plate.gameObject, Grid.transform);
                plate.Init(storeItem, getTrapLevel((string)storeItem.item.id));
            }
            Grid.Reposition();
        }
    }
}
