/*
 * Drives the craft categories screen, whose category plates are gathered from child objects in
 * Awake. OnActivate activates each plate and replays the title animations. It also subscribes to
 * override changes, re-enables the background and asks the reward events service to show alerts
 * and rewards. It then adds a badge to any category with an item that can be crafted now. Override
 * changes refresh each plate's own badge and then apply the craftable badges again. Subscriptions
 * end in OnDeactivate.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CraftCategoriesScreen : BaseScreen
        , Message.ISubscriber
        , MessageOverrideChanged.ISubscriber
    {
        public UILabel[] TitleLabels;
        public GameObject Background;
        public CategoryPlateVisual[] visualPlates;

        private CategoryPlate[] _plates;

        public override string TopPanelTitle 
        {
            get { return "LID_CRAFT_CATEGORIES_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.Craft; }
        }

        public override bool IsCached()
        {
            return true;
        }
        
        protected override void OnActivate()
        {
            foreach (var plate in _plates)
            {
                plate.OnActivate();
            }
                
            foreach (var title in this.TitleLabels)
            {
                UIAnimationUtil.ForEachUIAnimation(title, animation => animation.ForcePlay());
            }
                
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);

            // Turning the background off and on again makes Unity run its components' OnDisable
            // and OnEnable on each activation.
            Background.SetActive(false);
            Background.SetActive(true);

            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();

            RefreshPlateBadges();
        }

        /// <summary>
        /// A category gets the craft badge when any available store item in its craft filter passes
        /// CanBeCraftedNow; plates with nothing craftable are left as they are.
        /// </summary>
        private void RefreshPlateBadges()
        {
            foreach (var visualPlate in visualPlates)
            {
                var plate = visualPlate.GetComponent<CategoryPlate>();
                bool canBeCrafted = Env.play.GetStoreItemsInStore(Env.play.GetCraftCategoryFilter(plate.CategoryId), true).Any(Env.store.CanBeCraftedNow);
                if (canBeCrafted)
                {
                    visualPlate.RefreshBadge("LID_CRAFT_CATEGORY_BADGE", null, null);
                }
            }
        }

        protected override void OnDeactivate()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }
        
        /// <summary>
        /// Returns the first plate whose CategoryId matches, or null when none does.
        /// </summary>
        public CategoryPlate GetPlateForCategory(string categoryId)
        {
            foreach (var plate in _plates)
            {
                if (plate.CategoryId == categoryId)
                {
                    return plate;
                }
            }

            return null;
        }

        public void OnOverrideChanged()
        {
            foreach (var plate in _plates)
            {
                plate.RefreshBadge();
            }

            // Runs after each plate's own badge refresh, so the craftable badge is applied last.
            RefreshPlateBadges();
        }

        private void Awake()
        {
            _plates = GetComponentsInChildren<CategoryPlate>();
        }
	}
}
