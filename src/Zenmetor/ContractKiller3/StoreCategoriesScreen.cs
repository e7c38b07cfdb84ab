/*
 * Store category screen that lists the category plates found among its children, plus an equipment
 * plate that opens the equipment store. On activation it activates each plate, replays the title
 * animations, subscribes to override-change messages, calls the store-launch and reward-event
 * hooks, and toggles the background. The equipment badge comes from the first badged item across
 * five equipment categories, ordered by sale order.
 */
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.UIAnimation;
using System;

namespace Zenmetor.ContractKiller3
{
    public class StoreCategoriesScreen : BaseScreen, IPurchaisingScreen, Message.ISubscriber, MessageOverrideChanged.ISubscriber
    {
        public override string TopPanelTitle
        {
            get { return "LID_STORE_CATEGORIES_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.Store; }
        }

        public UILabel[] TitleLabels;
        public CategoryPlateVisual EquipmentPlate;
        public GameObject Background;

        private CategoryPlate[] _plates;

        private CategoryRef _equipmentCategory;

        public override bool IsCached()
        {
            return true;
        }

        private void Awake()
        {
            // Collected once here, so only plates present and active at Awake are tracked later.
            _plates = GetComponentsInChildren<CategoryPlate>();
            // The equipment category supplies the plate's lid text in InitEquipmentPlate.
            _equipmentCategory = Env.play.reference.Get<CategoryRef>(Config.EQUIPMENT_CATEGORY_ID);
        }

        protected override void OnActivate()
        {
            foreach (var plate in _plates)
            {
                plate.OnActivate();
            }

            InitEquipmentPlate();
            foreach (var label in TitleLabels)
            {
                label.ForEachUIAnimation(a => a.ForcePlay());
            }

            // Undone in OnDeactivate by UnsubscribeFromAll, which removes every subscription this
            // screen holds.
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);

            Env.playhaven.StoreLaunch();

            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();

            // Turning the background off and on makes Unity re-run its OnDisable and OnEnable.
            Background.SetActive(false);
            Background.SetActive(true);
        }

        protected override void OnDeactivate()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Linear search by id; returns null when no plate matches.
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

        /// <summary>
        /// Called for override-change messages while the screen is active, and refreshes every
        /// category badge plus the equipment badge.
        /// </summary>
        public void OnOverrideChanged()
        {
            foreach (var plate in _plates)
            {
                plate.RefreshBadge();
            }
            RefreshEquipmentBadge();
        }

        private void InitEquipmentPlate()
        {
            // The plate receives the SwitchTo method group as its action, so tapping it opens
            // EquipmentStoreScreen.
            EquipmentPlate.Init(ScreensManager.Instance.SwitchTo<EquipmentStoreScreen>, _equipmentCategory.lid);
            RefreshEquipmentBadge();
            EquipmentPlate.PlayAppearAnimation();
        }

        private void RefreshEquipmentBadge()
        {
            string[] equipmentCategoryIds = { Config.KNIVES_CATEGORY_ID, Config.GRENADES_CATEGORY_ID, Config.ROCKETS_CATEGORY_ID, Config.MEDKITS_CATEGORY_ID, Config.ARMOR_CATEGORY_ID };
            // Maps each category to its badged item, drops nulls and picks the lowest sale order,
            // so items with sale orders 3 and 1 give the one with 1. When none is found, null is
            // passed for all three badge values.
            StoreItemRef storeItemWithBadgeInEquipment = equipmentCategoryIds.Select(c => Env.play.GetStoreItemWithCategoryBadgeInCategory(Env.play.reference.Get<CategoryRef>(c))).Where(i => i != null).OrderBy(i => i.Get_sale_order()).FirstOrDefault();
            if (storeItemWithBadgeInEquipment != null)
            {
                EquipmentPlate.RefreshBadge(
                    storeItemWithBadgeInEquipment.Get_lid_category_badge_text(),
                    storeItemWithBadgeInEquipment.Get_category_badge_color(),
                    storeItemWithBadgeInEquipment.Get_category_badge_text_color());
            }
            else
            {
                EquipmentPlate.RefreshBadge(null, null, null);
            }
        }
    }
}
