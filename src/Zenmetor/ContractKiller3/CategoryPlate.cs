/*
 * A store menu tile for one category. When tapped, it opens the matching store screen, the craft
 * store, or the support drone screen. Awake resolves the category from its configured id and
 * caches the visual. OnActivate wires the visual's click to SwitchToStore, sets the name,
 * refreshes the badge, plays the appear animation and unlocks the tile. When switching to the
 * regular store, the owned item with the highest shown power is preselected.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(CategoryPlateVisual))]
    public class CategoryPlate : MonoBehaviour
    {
        public string CategoryRefId;
        public bool Craft;
        public bool SupportDrone;
        
        protected bool _locked;
        protected CategoryPlateVisual _visual;

        public CategoryPlateVisual visual
        {
            get
            {
                return _visual;
            }
        }

        public virtual void OnActivate()
        {
            // Support drone tiles use a fixed name id rather than the category's own.
            _visual.Init(SwitchToStore, SupportDrone ? "LID_SUPPORT_DRONE" : Category.lid);
            RefreshBadge();
            _visual.PlayAppearAnimation();

            // Activation leaves the tile unlocked.
            SetLocked(false);
        }

        public virtual void SetLocked(bool locked)
        {
            _locked = locked;
        }

        public string CategoryId { get { return (string)Category.id; } }

        public CategoryRef Category { get; private set; }

        public void OnOverrideChanged()
        {
            RefreshBadge();
        }

        void Awake()
        {
            // An empty id leaves Category null.
            Category = string.IsNullOrEmpty(CategoryRefId) ? null : Env.play.reference.Find<CategoryRef>(CategoryRefId);
            _visual = GetComponent<CategoryPlateVisual>();
        }

        public void RefreshBadge()
        {
            // Craft and support drone tiles never show a badge. Other tiles take the badge of a
            // store item in the category, and a null result hides the badge.
            var badgeEntry = !Craft && !SupportDrone ? Env.play.GetStoreItemWithCategoryBadgeInCategory(Category) : null;
            if(badgeEntry != null)
            {
                var badge = badgeEntry.Get_lid_category_badge_text();
                var badgeBack = badgeEntry.Get_category_badge_color();
                var badgeText = badgeEntry.Get_category_badge_text_color();
                _visual.RefreshBadge(badge, badgeBack, badgeText);
            }
            else
            {
                _visual.RefreshBadge(null, null, null);
            }
        }

        protected virtual void SwitchToStore()
        {
            // Taps on a locked tile are ignored.
            if(_locked)
            {
                return;
            }
            if(SupportDrone)
            {
                ScreensManager.Instance.SwitchTo<SupportDroneScreen>(s => s.Init());
                return;
            }
            var inventory = Env.play.rules.gameState.Inventory;
            var categoryFilter = Env.play.GetCustomCategoryFilter((string)Category.id);
            var ownedItems = Env.play.GetStoreItemsInStore(si => categoryFilter(si) && inventory.HasItem((string)si.item.id));
            // Among owned items that pass the category filter, the one with the highest shown
            // power is chosen. If none are owned, nothing is preselected.
            var bestChoice = ownedItems.Any() ? ownedItems.OrderByDescending(si => Env.play.GetShownPower(si.item, si.inventoryIndex)).FirstOrDefault() : null;
            ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
            {

                // Craft tiles set the store up as craft and skip preselection.
                if(Craft)
                {
                    StoreScreen.SetupAsCraft((string)Category.id);
                }
                else
                {
                    StoreScreen.SetupAsDefault((string)Category.id);
                }
            }, s => {
                // Selection happens only once, because bestChoice is cleared after first use.
                // Later runs of this callback select nothing.
                if(!Craft && bestChoice != null)
                {
                    s.SelectAfterUpdate(bestChoice.item.id);
                    bestChoice = null;
                }
            });
        }
    }
}
