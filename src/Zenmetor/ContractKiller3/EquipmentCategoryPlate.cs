/*
 * Category tile that shows the category's icon and, when the store has an item carrying a category
 * badge in that category, a badge with that item's localized text and colors. Start resolves the
 * category from CategoryRefId, subscribes to override-change messages and draws the icon and
 * badge. Every override change redraws the badge, and OnDestroy unsubscribes.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class EquipmentCategoryPlate : MonoBehaviour, Message.ISubscriber, MessageOverrideChanged.ISubscriber
    {
        public string CategoryRefId;
        
        public BadgeVisual Badge;
        public Transform IconParent;
        
        private CategoryRef _category;

        #region MessageOverrideChanged.ISubscriber
        
        public void OnOverrideChanged()
        {
            RefreshSale();
        }
        
        #endregion

        private void RefreshSale()
        {
            StoreItemRef storeItem = Env.play.GetStoreItemWithCategoryBadgeInCategory(_category);
            // Without such an item the badge is hidden, so a badge from an earlier refresh does
            // not linger.
            if (storeItem != null)
            {
                Badge.Refresh(Strings.GetString(storeItem.Get_lid_category_badge_text()),
                    storeItem.Get_category_badge_color(), storeItem.Get_category_badge_text_color());
                    
                Badge.gameObject.SetActive(true);
            }
            else
            {
                Badge.gameObject.SetActive(false);
            }
        }
        
        public virtual void Start()
        {
            _category = Env.play.reference.Get<CategoryRef>(CategoryRefId);
            
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);

            GameObject go = Utils.LoadAndInstantiate(_category.icon_path);
            Utils.PlaceUnderAndApplyLayer(go, IconParent);

            RefreshSale();
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }
    }
}
