/*
 * Builds the reward plates for a clan-war season inside a grid and scroll view supplied by its
 * owner. Init stores those containers and looks up the season's reward list; plates are only
 * created later, each time this page object is enabled. A reward holding exactly one store item
 * that is a weapon gets a weapon plate, anything else gets a generic rewards plate showing all its
 * store items.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public class ClanSeasonRewardsPage : MonoBehaviour
    {
        const string WEAPON_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventWeaponRewardPlate";
        const string REWARDS_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardsPlate";

        public GameObject labelPlayerName;
        public LabelLocalization statusLabel;

        List<ClanWarSeasonRewardRef> _rewards;
        PVPEventPlaceRewardPlate.State _eventType;

        UIScrollView _scrollView;
        UIGrid _uiGrid;

        System.Collections.IEnumerator Repos()
        {
            // Waiting for two end-of-frame points lets the newly instantiated plates run their own
            // setup before the final grid reposition and scroll reset.
            yield return YieldWaiters.WaitForEndOfFrame;
            yield return YieldWaiters.WaitForEndOfFrame;

            _uiGrid.Reposition();

            _scrollView.ResetPosition();
        }

        void OnEnable()
        {
            // When enabled before Init, or after Init found no season for the id, the page builds
            // nothing.
            if (_rewards == null)
                return;

            foreach (ClanWarSeasonRewardRef reward in _rewards)
            {
                PlayerWeaponRef weapon = null;
                StoreItemRef storeItem = null;
                // Only a single-item reward can become a weapon plate; a reward with several items
                // always uses the generic plate even if one is a weapon.
                if (reward.store_items.Count == 1)
                {
                    storeItem = reward.store_items[0];
                    weapon = storeItem.item as PlayerWeaponRef;
                }
                if (weapon != null)
                {
                    CreateWeaponPlate(weapon, storeItem, reward.place_from, reward.place_to);
                }
                else
                {
                    CreateRewardsPlate(reward);
                }

                _uiGrid.Reposition();
            }

            StartCoroutine(Repos());
        }
        
        public void Init(string id, bool clan, UIScrollView scrollView, UIGrid uiGrid)
        {
            _scrollView = scrollView;
            _uiGrid = uiGrid;

            statusLabel.gameObject.SetActive(false);

            // Always display the name of the player
            labelPlayerName.SetActive(true);

            var seasonRef = Env.play.reference.Get<ClanWarSeasonRef>(id);
            // An unknown id leaves _rewards unchanged, so OnEnable keeps whatever list it had
            // before.
            if (seasonRef != null)
            {                
                _rewards = seasonRef.rewards;
            }
        }

        void CreateWeaponPlate(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo)
        {
            GameObject go = Utils.LoadAndInstantiate(WEAPON_PLATE_RESOURCE_PATH);
            Utils.PlaceUnderAndApplyLayer(go, _uiGrid.transform);
            PVPEventWeaponRewardPlate plate = go.GetComponent<PVPEventWeaponRewardPlate>();
            plate.Init(weapon, storeItem, placeFrom, placeTo, _eventType, _scrollView);
        }

        void CreateRewardsPlate(PlacedRewardRef reward)
        {
            GameObject go = Utils.LoadAndInstantiate(REWARDS_PLATE_RESOURCE_PATH);
            Utils.PlaceUnderAndApplyLayer(go, _uiGrid.transform);
            PVPEventRewardsPlate plate = go.GetComponent<PVPEventRewardsPlate>();
            plate.Init(reward.store_items, reward.place_from, reward.place_to, _eventType, _scrollView);
        }
    }
}
