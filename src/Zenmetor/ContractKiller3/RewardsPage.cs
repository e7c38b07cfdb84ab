/*
 * Lists PVP event rewards inside an NGUI grid and scroll view. Init finds the event by id, picks
 * the plate state (bracket, clan or global) and fetches the reward list. Each OnEnable rebuilds
 * the grid from that list: a reward holding exactly one weapon store item gets a weapon plate, any
 * other unscored reward gets a general rewards plate, and then the grid is repositioned. Before
 * Init, OnEnable does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    public class RewardsPage : MonoBehaviour
    {
        const string WEAPON_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventWeaponRewardPlate";
        const string REWARDS_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardsPlate";

        public GameObject labelPlayerName;
        public LabelLocalization statusLabel;

        /// <summary>
        /// Stays null until Init assigns it; OnEnable treats null as not set up.
        /// </summary>
        List<PVPEventRewardRef> _rewards;
        PVPEventPlaceRewardPlate.State _eventType;
        UIScrollView _scrollView;
        UIGrid _uiGrid;

    
        /// <summary>
        /// Repeats the grid layout and scroll reset after two end-of-frame waits, following the
        /// immediate Reposition in OnEnable.
        /// </summary>
        IEnumerator Repos()
        {
            yield return YieldWaiters.WaitForEndOfFrame;
            yield return YieldWaiters.WaitForEndOfFrame;
            _uiGrid.Reposition();
            _scrollView.ResetPosition();
        }

        void OnEnable()
        {
            if (_rewards == null)
                return;

            // Old plates go first, so repeated enables don't stack duplicates.
            _uiGrid.transform.DestroyChildren();
            foreach (var reward in _rewards)
            {
				// Only rewards with a score of zero or less get a plate; scored rewards are
				// skipped.
				if (reward.score <= 0) {
					PlayerWeaponRef weap = null;
					StoreItemRef storeItem = null;
					// A weapon plate needs exactly one store item whose item is a PlayerWeaponRef;
					// none, several or a non-weapon item fall back to the rewards plate.
					if (reward.store_items.Count == 1) {
						storeItem = reward.store_items[0];
						weap = storeItem.item as PlayerWeaponRef;
					}
					if (weap != null) {
						CreateWeaponPlate(weap, storeItem, reward.place_from,  reward.place_to);
					} else {
						CreateRewardsPlate(reward);
					}
				}
            }
            _uiGrid.Reposition();
            StartCoroutine(Repos());
        }

        public void Init(string id, bool clan, UIScrollView scrollView, UIGrid uiGrid) {
            _scrollView = scrollView;
            _uiGrid = uiGrid;
            statusLabel.gameObject.SetActive(false);
            labelPlayerName.SetActive(true);

            var evt = Env.play.reference.Find<PVPEventRef>(id);
            // Any other event type leaves _eventType and _rewards as they were.
            switch(evt.eventType) {
                case Model.EventType.PVPBracketEvent:
                    _eventType = PVPEventPlaceRewardPlate.State.BRACKET;
                    // Bracket events use the player's current bracket and ignore the clan flag;
                    // plain PVP events pass no bracket and use the clan flag for both state and
                    // rewards.
                    var bracketId = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId;
                    _rewards = Env.play.rules.GetRewardsForEvent(id, bracketId, false);
                    break;
                case Model.EventType.PVPEvent:
                    _eventType = clan ? PVPEventPlaceRewardPlate.State.CLAN : PVPEventPlaceRewardPlate.State.GLOBAL;
                    _rewards = Env.play.rules.GetRewardsForEvent(id, null, clan);
                    break;
            }
        }

        void CreateWeaponPlate(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo) {
			var rewardPlateReference = Utils.LoadAndInstantiate(WEAPON_PLATE_RESOURCE_PATH);
			rewardPlateReference.PlaceUnderAndApplyLayer(_uiGrid.transform);	
			var rewardPlate = rewardPlateReference.GetComponent<PVPEventWeaponRewardPlate>();
			rewardPlate.Init(weapon, storeItem, placeFrom, placeTo, _eventType, _scrollView);
        }
        
        void CreateRewardsPlate(PVPEventRewardRef reward) {
			var rewardPlateReference = Utils.LoadAndInstantiate(REWARDS_PLATE_RESOURCE_PATH);
			rewardPlateReference.PlaceUnderAndApplyLayer(_uiGrid.transform);	
			var rewardPlate = rewardPlateReference.GetComponent<PVPEventRewardsPlate>();
            rewardPlate.Init(reward.store_items, reward.place_from, reward.place_to, _eventType, _scrollView);  
        }
    }
}
