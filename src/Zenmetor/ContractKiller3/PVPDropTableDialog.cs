/*
 * Shows, for each base tier from the equipped one up to the maximum, the PVP drops that tier can
 * give. InitDrops builds one tier plate per tier that passes the filters in TryAddBaseTierItem.
 * The previous and next tier actions move _selectedPlate, and FillDropList rebuilds the lower drop
 * grid for that plate. The dialog subscribes to base upgrades in Awake and unsubscribes in
 * DestroyContent. When the equipped tier changes, it replaces itself with a freshly built dialog.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PVPDropTableDialog : ModalDialogContent, MessageBaseUpgraded.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPDropTableDialog";
        
        public UIGrid BaseGrid;
        public UIScrollView BaseScrollView;
        public UIScrollBar BaseScrollBar;
        public GameObject BaseLeftArrow;
        public GameObject BaseRightArrow;

        public UIGrid DropGrid;
        public UIScrollView DropScrollView;
        public UIScrollBar ScrollBar;
        public GameObject LeftArrow;
        public GameObject RightArrow;

        /// <summary>
        /// Holds tier plates in ascending tier order, and _selectedPlate indexes into it. Index 0
        /// is the lowest tier that passed the filters, not necessarily the equipped tier, because
        /// the equipped tier is skipped when its drop is empty.
        /// </summary>
        private System.Collections.Generic.List<LootItemBaseTierPlate> _plates = new System.Collections.Generic.List<LootItemBaseTierPlate>();

        /// <summary>
        /// Holds the equipped base tier as read in InitDrops. OnBaseUpgraded compares the current
        /// tier against it to decide whether the table is stale.
        /// </summary>
        private float _currentTier = 0f;
        private int _selectedPlate = 0;
        /// <summary>
        /// Set by Fill when the drop list has more than three items. OnScrolled hides both drop
        /// arrows whenever this is false.
        /// </summary>
        private bool _scrolableDropList = false;

        public PVPDropTableDialog()
        {}

        public static PVPDropTableDialog Create()
        {
            var window = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPDropTableDialog;
            // InitDrops runs after Init, so the grids and scroll bars referenced by the prefab are
            // used only once the base setup has run.
            window.Init();
            window.InitDrops();
            return window;
        }

        public void OnBaseUpgraded()
        {
            var desc = Env.play.GetEquippedBaseDescriptor();
            // An upgrade that leaves the tier unchanged keeps the current dialog. A tier change
            // destroys it and opens a new one, which rebuilds every plate from the new tier.
            if (_currentTier != desc.Tier)
            {
                Destroy();
                Create();
            }
        }

        public void OnScrolled()
        {
            // Each arrow shows only when the list scrolls and the bar is not at that end. For
            // example, at value 0 the left arrow is hidden and the right arrow is shown.
            LeftArrow.SetActive(_scrolableDropList && (ScrollBar.value > 0f) && (!Equals(ScrollBar.value, 0f)));
            RightArrow.SetActive(_scrolableDropList && (ScrollBar.value < 1f) && (!Equals(ScrollBar.value, 1f)));
        }

        public void OnTierScrolled()
        {
            UIUtil.SetEnableUIButtons(_selectedPlate > 0, BaseLeftArrow.gameObject);
            UIUtil.SetEnableUIButtons(_selectedPlate < _plates.Count - 1, BaseRightArrow.gameObject);
        }

        public void OnNextTier()
        {
            if (_selectedPlate < _plates.Count - 1)
            {
                _selectedPlate++;
                FillDropList();
            }
        }

        public void OnPrevTier()
        {
            if (_selectedPlate > 0)
            {
                _selectedPlate--;
                FillDropList();
            }
        }

        private void Awake()
        {
            GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
        }

        public override void DestroyContent()
        {
            GameMessenger.Get<MessageBaseUpgraded>().Unsubscribe(this);
            base.DestroyContent();
        }


        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        private void InitDrops()
        {
            _plates = new System.Collections.Generic.List<LootItemBaseTierPlate>();

            var desc = Env.play.GetEquippedBaseDescriptor();
            _currentTier = desc.Tier;
            // The loop covers both ends of the range. For example, equipped tier 2 with max tier 5
            // tries tiers 2, 3, 4 and 5, and the float tier is truncated to an int first.
            for (var i = (int)_currentTier; i <= (int)Env.play.GetMaxBaseTier(); i++)
            {
                TryAddBaseTierItem(i, desc);
            }

            BaseScrollBar.numberOfSteps = _plates.Count;
            BaseGrid.Reposition();
            BaseScrollView.ResetPosition();
            OnTierScrolled();

            _selectedPlate = 0;
            // With no plates, FillDropList is not called, because indexing _plates[0] would fail;
            // the drop grid then keeps whatever children the prefab had.
            if (_plates.Count > 0)
                FillDropList();
        }

        private void TryAddBaseTierItem(float tier, BaseDescriptor bDesc)
        {
            // Only tiers above the equipped one are gated. Tier 4 is added only if a non-hidden
            // chapter has episode_id "3" (tier minus one).
            if (bDesc.Tier < tier)
            {
                var chapter = Env.play.reference.GetAll<ChapterRef>().Find(c => c.episode_id == ((int)tier - 1).ToString() && !c.Get_hidden());
                if (chapter == null)
                    return;
            }
            
            var drop =  Env.play.GetPossibleDrop(Env.play.rules.GetPVPDropGroup(tier));
            // A tier whose PVP drop group yields no items gets no plate, so the tier indexes and
            // plate indexes can diverge.
            if (drop.Count() == 0)
                return;

            var item = LootItemBaseTierPlate.Create();
            Utils.PlaceUnderAndApplyLayer(item.gameObject, BaseGrid.transform);
            item.Init(tier);
            item.GetComponent<UIDragScrollView>().scrollView = BaseScrollView;
            _plates.Add(item);
        }

        private void FillDropList()
        {
            // Maps the selected index onto the 0..1 bar range. For example, 4 plates with index 2
            // give 2/3 ≈ 0.667. A single plate gives 0, which avoids dividing by zero.
            BaseScrollBar.value = _plates.Count <= 1 ? 0 : (float)_selectedPlate / (_plates.Count - 1);
            BaseScrollView.UpdatePosition();
            Fill(_plates[_selectedPlate].GetDrop(), false);
        }

        private void Fill(System.Collections.Generic.IEnumerable<StoreItemRef> dropItems, bool showCount)
        {
            // DestroyImmediate is required here. Object.Destroy only takes effect at the end of
            // the frame, so childCount would never fall and this loop would not end.
            while (DropGrid.transform.childCount > 0)
            {
                UnityEngine.Object.DestroyImmediate(DropGrid.transform.GetChild(0).gameObject);
            }

            // Up to three items are centered in the view. Four or more are laid out from the left
            // so they can scroll. The sequence is enumerated more than once here.
            _scrolableDropList = dropItems.Count() > 3;
            DropScrollView.contentPivot = _scrolableDropList ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
            DropGrid.pivot = _scrolableDropList ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;

            foreach (var ext in dropItems)
            {
                var plate = DropItemPlate.CreatePVP();
                Utils.PlaceUnderAndApplyLayer(plate.gameObject, DropGrid.transform);
                plate.Init(ext, showCount);
                plate.GetComponent<UIDragScrollView>().scrollView = DropScrollView;
            }
            ScrollBar.numberOfSteps = dropItems.Count();
            DropGrid.Reposition();
            DropScrollView.ResetPosition();
            OnScrolled();
        }

        private static float GetItemPriority(DropRef item)
        {
            var priority = 0f;
            if (Env.play.GetRelatedWeapon(item.storeItem) != null)
                priority += 1;
            var weightPriority = 1f / (item.Get_weight() + 1f);
            return priority * 10 + weightPriority;
        }
    }
}
