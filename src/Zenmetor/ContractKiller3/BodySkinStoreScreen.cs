using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// BodySkinStoreScreen lists the available "body_skin" store items as plates in a scroll view.
    /// Init tears down the old plates and builds new ones in priority order. Override, purchase and
    /// equip messages only set a flag. Update then runs one Refresh per frame, which refreshes the
    /// live plates and drops destroyed ones. Subscriptions last from Start to OnDestroy, so a
    /// cached, inactive screen still records changes.
    /// </summary>
    public class BodySkinStoreScreen : BaseScreen, IPurchaisingScreen
        , Message.ISubscriber
        , MessageIAPPurchaised.ISubscriber
        , MessageItemEquipped.ISubscriber
        , MessageOverrideChanged.ISubscriber
    {
        public UIScrollView ScrollView;
        public UIGrid Grid;

        /// <summary>
        /// Tracks the plates built by Init so Refresh and PrepareScrollView can reach them.
        /// </summary>
        private readonly List<BaseItemPlate> _createdPlates = new List<BaseItemPlate>();

        /// <summary>
        /// Lets several messages in one frame lead to a single Refresh on the next Update.
        /// </summary>
        private bool _refreshOnNextUpdate;

        public override string TopPanelTitle
        {
            get { return "LID_BODY_SKIN_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public override bool IsCached()
        {
            return true;
        }

        /// <summary>
        /// Asks the DLC service to unload packs once the screen is left.
        /// </summary>
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            Env.dlc.dlc.TryUnloadPacks();
        }

		public override string GetScreenName ()
		{
			return "BodySkinStoreScreen";
		}

        /// <summary>
        /// Widens the scroll panel's clip region to the value from Utils.GetWidth, keeping its
        /// other sides.
        /// </summary>
        private void Awake()
        {
            UIPanel panel = ScrollView.GetComponent<UIPanel>();
            Vector4 clipRegion = panel.baseClipRegion;
            clipRegion.z = Utils.GetWidth();
            panel.baseClipRegion = clipRegion;
        }

        private void Update()
        {
            if (_refreshOnNextUpdate)
            {
                _refreshOnNextUpdate = false;
                Refresh();
            }
        }

        private void Start()
        {
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
            GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Clears the old plates first, then builds one plate per available store item, passing the
        /// current player level, and finally lays out the grid and resets the scroll.
        /// </summary>
        public void Init()
        {
            PrepareScrollView();

            var filter = Env.play.GetCustomCategoryFilter("body_skin");

            IEnumerable<StoreItemRef> storeItems = Env.play.GetStoreItemsInStore(filter, /*onlyAvailable*/ true);
            // OrderBy sorts ascending by priority, so lower priority values come first.
            storeItems = storeItems.OrderBy(si => si.priority);

            int level = Env.play.rules.GetPlayerLevel();
            foreach (var storeItem in storeItems)
            {
                CreateItemPlate(storeItem, level);
            }

            Grid.Reposition();
            ScrollView.ResetPosition();
        }

        public void OnOverrideChanged()
        {
            RefreshOnNextUpdate();
        }

        public void OnIAPPurchaised()
        {
            RefreshOnNextUpdate();
        }

        public void OnWeaponAdded(string itemId)
        {
            RefreshOnNextUpdate();
        }

        public void OnItemEquipped(string itemId)
        {
            RefreshOnNextUpdate();
        }

        private void RefreshOnNextUpdate()
        {
            _refreshOnNextUpdate = true;
        }

        private void Refresh()
        {
            // Walks backwards so RemoveAt does not skip the next entry. Destroyed Unity objects
            // compare equal to null, so those plates are dropped.
            for (int i = _createdPlates.Count - 1; i >= 0 ; --i)
            {
                if (_createdPlates[i] != null)
                {
                    _createdPlates[i].Refresh();
                }
                else
                {
                    _createdPlates.RemoveAt(i);
                }
            }

            ScrollView.ResetPosition();
        }

        private void CreateItemPlate(StoreItemRef storeItem, int level)
        {
            var plate = BodySkinItemPlate.Create();
            var plateGO = plate.gameObject;
            Utils.PlaceUnderAndApplyLayer(plateGO, Grid.transform);

            plate.Init(storeItem, level);
            // Lets dragging on a plate scroll this screen's view.
            plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
            _createdPlates.Add(plate);
        }

        /// <summary>
        /// Removes tracked plates through their UIElement, then destroys any children still left
        /// under the grid.
        /// </summary>
        private void PrepareScrollView()
        {
            for (int i = 0; i < _createdPlates.Count; i++)
            {
                _createdPlates[i].GetComponent<UIElement>().Remove();
            }

            _createdPlates.Clear();
            Grid.transform.DestroyChildren();
        }
    }
}
