/*
 * Shows a store screen of large item plates for one category at a time, chosen through a tab
 * control. Awake loads the title category and hooks tab selection to Select. OnActivate and Select
 * each start the CategoryChange coroutine. That coroutine rebuilds the plates through ShowCategory
 * and animates them in, setting _isChanging while it runs. The shared _animations list and the
 * _plates list are emptied by RemovePlates, both on deactivation and before each rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using NGUIControlsLibrary;

namespace Zenmetor.ContractKiller3
{
    public class BigPlatesStoreScreen : BaseScreen, IPurchaisingScreen
    {
        public TabControl CategoriesControl;
        public UIGrid ItemsCenterer;
        public LabelLocalization CategoryDescription;

        /// <summary>
        /// Loaded once in Awake from Config.EQUIPMENT_CATEGORY_ID; it supplies the top panel title
        /// whichever tab is selected.
        /// </summary>
        private CategoryRef _category;

        /// <summary>
        /// Set only by Select; OnActivate reuses the last stored value when it restarts
        /// CategoryChange.
        /// </summary>
        private string _selectedCategoryId;

        /// <summary>
        /// Holds the plate move and scale animations built by the last CategoryChange, so they can
        /// be stopped before the plates are removed.
        /// </summary>
        private readonly UIAnimationList _animations = new UIAnimationList(16);
        private readonly List<BigItemPlate> _plates = new List<BigItemPlate>(4);
        /// <summary>
        /// True while CategoryChange runs, so OnActivate does not start a second one; OnDeactivate
        /// clears it.
        /// </summary>
        private bool _isChanging;

        public override string TopPanelTitle
        {
            get { return _category.lid; }
        }

        public override bool HasBottomBoard
        {
            get { return false; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public override bool IsCached()
        {
            return true;
        }

        protected override void OnActivate()
        {
            // Each tab rises 400 units from below its resting x; the delay grows with index, so
            // tab 0 starts after 0.1s and tab 2 after 0.3s, each moving for 0.3s.
            for (int i = 0; i < CategoriesControl.Items.Count; i++)
            {
                GameObject control = CategoriesControl.Items[i].gameObject;
                Vector3 startPos = Vector3.zero;
                startPos.x = control.transform.localPosition.x;

                var moveAnimation = NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(control)
                    .Setup(startPos - new Vector3(0, 400f, 0), startPos,
                        i * 0.1f + 0.1f, 0.3f, Interpolators.EasingType.CircularOut)
                        .SetSkipFrame(5);

                moveAnimation.ForcePlay();
            }
            // Select can start CategoryChange without checking this flag, so this check only
            // guards OnActivate.
            if (!_isChanging)
            {
                StartCoroutine(CategoryChange());
            }

            Env.playhaven.StoreLaunch();
        }

        protected override void OnDeactivate()
        {
            _isChanging = false;
            RemovePlates();
        }

        public void Select(TabButton button)
        {
            string equipmentId = button.GetComponent<EquipmentCategoryPlate>().CategoryRefId;
            _selectedCategoryId = equipmentId;
            StartCoroutine(CategoryChange());
        }

        /// <summary>
        /// Waits for any animations still in the list, rebuilds the plates, waits one frame, and
        /// then plays a move and scale entrance for every child of the grid, clearing _isChanging
        /// when they end.
        /// </summary>
        private IEnumerator CategoryChange()
        {
            _isChanging = true;
            _animations.StopAndClear();

            _animations.ForcePlay();

            while (_animations.IsPlaying())
            {
                yield return YieldWaiters.WaitForEndOfFrame;
            }

            ShowCategory(_selectedCategoryId);
            yield return YieldWaiters.WaitForEndOfFrame;

            // Drops the stopped animations so the list holds only the new entrance animations.
            _animations.Clear();

            // Walks every child transform of the grid, and each plate's laid-out localPosition
            // becomes its move target.
            foreach (Transform plate in ItemsCenterer.transform)
            {
            // Each plate slides from the grid origin to its laid-out position over 0.3s.
            _animations.Add(NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(plate.gameObject)
                    .Setup(
                        new Vector2(0f, 0f),
                        plate.localPosition,
                        0f,
                        0.3f,
                        Interpolators.EasingType.CircularOut));

                // Each plate grows from near-zero scale to full size over 0.1s, starting at the
                // same time as its move.
                _animations.Add(NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(plate.gameObject)
                    .Setup(
                        0.001f,
                        1f,
                        0f,
                        0.1f,
                        Interpolators.EasingType.CircularOut));
            }

            _animations.ForcePlay();

            while (_animations.IsPlaying())
            {
                yield return YieldWaiters.WaitForEndOfFrame;
            }

            _isChanging = false;
        }

        /// <summary>
        /// Keeps the items that pass ShouldShowItemForCategory, sorts them by the play order
        /// comparer, replaces the plates and lays them out, then fills the description text.
        /// </summary>
        private void ShowCategory(string id)
        {
            List<StoreItemRef> storeItems = Env.play.reference.GetAll<StoreItemRef>().FindAll(i => ShouldShowItemForCategory(i, id));
            storeItems.Sort(Env.play.CompareItemsByOrder);

            // Old plates are removed before new ones are placed, so the grid holds only this
            // category's items.
            RemovePlates();

            StoreItemRef storeItem;
            foreach (StoreItemRef item in storeItems)
            {
                storeItem = item;
                BigItemPlate plate = BigItemPlate.Create();

                Utils.PlaceUnder(plate.gameObject, ItemsCenterer.transform);
                _plates.Add(plate);

                plate.Init(storeItem);
            }

            ItemsCenterer.Reposition();

            CategoryRef category = Env.play.reference.Get<CategoryRef>(id);

            // Only the medkits description takes a format argument, the health of the first
            // MedkitRef.
            if (category.id == "medkits")
            {
                float hmsPlayerHealth = Env.play.reference.GetAll<MedkitRef>()[0].health;
                CategoryDescription.nonLocalizedText = Strings.GetStringFormat(category.lid_description, hmsPlayerHealth);
            }
            else
            {
                CategoryDescription.nonLocalizedText = Strings.GetString(category.lid_description);
            }
        }

        private bool ShouldShowItemForCategory(StoreItemRef sItem, string categoryId)
        {
            // An item must belong to the category; a hidden item shows only when the inventory
            // already holds it.
            if (sItem.Get_category_id() != categoryId) return false;
            if (sItem.Get_hidden() && !Env.play.rules.gameState.Inventory.HasItem(sItem.item.id)) return false;
            return true;
        }

        private void RemovePlates()
        {
            // Animations are stopped before the plates go, so none keep driving removed objects.
            _animations.StopAndClear();
            _plates.ForEach(p => p.Remove());
            _plates.Clear();
        }

        private void Awake()
        {
            _category = Env.play.reference.Get<CategoryRef>(Config.EQUIPMENT_CATEGORY_ID);
            CategoriesControl.OnSelected += Select;
        }
	}
}
