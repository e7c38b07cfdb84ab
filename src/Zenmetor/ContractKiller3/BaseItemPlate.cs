/*
 * A base store item plate that keeps the sale and badge state for one store item and drives a
 * badge with a discount countdown. Init stores the item and level and calls Refresh, which
 * subclasses extend. Start subscribes to the override-changed and purchase messages and OnDestroy
 * drops them; both messages also lead to Refresh. RefreshSale recomputes the sale flags, fills the
 * badge from the item's badge fields, and seeds the timer from the end of the price patch. Update
 * then counts the remaining seconds down each frame.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class BaseItemPlate : UIElement,
        Message.ISubscriber, MessageIAPPurchaised.ISubscriber, MessageOverrideChanged.ISubscriber
    {
        public int CellWidth;
        public BadgeVisualWithTimer Badge;

        public StoreItemRef Item { get; private set; }
        protected int _level;
        protected bool _isOnSale;
        protected bool _isWithBadge;
        protected double _timerSeconds = 0;

        public virtual void Selected(bool isSelected)
        {
            if(isSelected)
            {
                // Robotoken visibility is switched on only for mystery boxes in the "deals"
                // category. Deselecting sends nothing.
                GameMessenger.Get<MessageRobotokensVisibility>().Send(Item.item is MysteryBoxRef && Item.Get_category_id() == "deals");
            }
        }

        public virtual void Init(StoreItemRef itemRef, int level)
        {
            Item = itemRef;
            _level = level;
            Refresh();
        }

        public void OnOverrideChanged()
        {
            Refresh();
        }

        public void OnIAPPurchaised()
        {
            Refresh();
        }

        public virtual void Refresh()
        {
            RefreshSale();
        }

        public virtual void RefreshSale()
        {
            RefreshSale(Item);
        }

        public virtual void RefreshSale(StoreItemRef saleItem)
        {
            // The sale flags are computed for the item passed in, but the badge text, colours and
            // patch below always come from Item.
            UpdateSaleProperties(saleItem);

            // Plates without a badge still get their sale flags updated, and subclasses such as
            // BigItemPlate read those flags.
            if(Badge == null)
            {
                return;
            }

            if(!_isOnSale && !_isWithBadge)
            {
                DisableSale();
                return;
            }

            var badgeText = Item.Get_lid_badge_text();
            // The badge text is a localisation id formatted with the sale percent. An empty id
            // gives empty text, and the badge's Refresh then hides it.
            var resultBadgeText = !string.IsNullOrEmpty(badgeText) ? Strings.GetStringFormat(badgeText, Item.Get_sale_percent()) : string.Empty;
            var backColor = Item.Get_badge_color();
            var textColor = Item.Get_badge_text_color();

            Badge.Refresh(resultBadgeText, backColor, textColor);

            var discountEndTime = DateTime.MaxValue;
            // The main price patch takes priority, and the secondary price patch is used only when
            // there is no main one. DateTime.MaxValue stands for no discount.
            var patch = Env.play.reference.GetPatchForProperty(Item.id, "newMainPrice");
            if(patch == null)
            {
                patch = Env.play.reference.GetPatchForProperty(Item.id, "newSecondaryPrice");
            }
            if(patch != null)
            {
                discountEndTime = patch.timeRange.end;
            }
            var hasDiscount = discountEndTime != DateTime.MaxValue;
            if(hasDiscount)
            {
                // Remaining time is the patch end shifted by the override delta, minus server UTC
                // now. For example, an end 90 seconds ahead with a zero delta gives 90 seconds.
                var timeLeft = discountEndTime + Env.overrides.Delta - Env.serverTime.UtcNow;
                _timerSeconds = timeLeft.TotalSeconds;
            }
            Badge.Timer.gameObject.SetActive(hasDiscount);
        }

        public virtual void Clear()
        {
        }

        protected virtual void UpdateSaleProperties(StoreItemRef item)
        {
            // -1 means no countdown, because Update only ticks while the value is positive.
            _timerSeconds = -1;
            _isOnSale = Env.play.IsOnSale(item.item, item.item, item);
            _isWithBadge = Env.play.IsWithItemBadge(item.item, item.item, item);
        }

        protected void DisableSale()
        {
            Badge.Refresh(null, null, null);
        }

        protected virtual void Start()
        {
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
        }

        protected virtual void Update()
        {
            if(Badge != null && Badge.Timer.gameObject.activeInHierarchy && _timerSeconds > 0)
            {
                // Fractional seconds build up here and are cut to whole seconds only for display.
                _timerSeconds -= Time.deltaTime;
                Badge.UpdateTimer((int)_timerSeconds);
            }
        }

        protected virtual void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }
    }
}
