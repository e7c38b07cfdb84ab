/*
 * Shows one item pack as a plate: Init fills the title, builds a scaling sub-plate for each
 * PlayerWeaponRef or ICountableRef item in the pack, adds a buy button and splits the given width
 * among the sub-plates. A press on the button goes through Env.play.TryToBuy, and its callback Buy
 * records the purchase, hides the button and plays BuyAnimation. When the longest of those
 * animations finishes, or at once if there is none, OnBuyComplete shows a dialog and invokes the
 * caller's onBuy action. Awake must cache the UIWidget before Init runs, because Init sets its
 * width.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ItemPackContentPlate : BaseItemPlate {
        public LabelLocalization NameLabel;
        public GameObject NameGlow;

        public UIGrid WeaponsGrid;
        public UIGrid CountablesGrid;

        public Transform BuyButtonOffset;

        public UISprite Border;
        public Color BorderBlueColor;

        /// <summary>
        /// Pixel gaps used by Resize. Each per-plate margin is taken off once for every plate, and
        /// SideMargin is taken off for both sides.
        /// </summary>
        public int WeaponPlatesMargin = 50;
        public int CountablesPlatesMargin = 50;
        public int SideMargin = 100;

        private ItemPackRef _itemPackRef;

        private List<ItemPackContentWeaponPlate> _weaponPlates = new List<ItemPackContentWeaponPlate>();
        private List<ItemPackContentCountablePlate> _countablesPlates = new List<ItemPackContentCountablePlate>();
        private UIWidget _widget;
        private System.Action _onBuy;
        private StoreBuyButton _buyButton;

        public UIAnimationAutoPlay BuyAnimation;

        public static ItemPackContentPlate Create() {
            return Create<ItemPackContentPlate>("GUI/Menu/Prefabs/Store/ItemPackContentPlate");
        }

        public override bool IsCached() {
            return false;
        }

        /// <summary>
        /// The base Init gets level -1. The width goes onto the cached widget so that Resize has
        /// the full width to divide.
        /// </summary>
        public void Init(ItemPackRef itemPackRef, int width, System.Action onBuy) {
            Init(itemPackRef, -1);
            _itemPackRef = itemPackRef;
            _widget.width = width;
            _onBuy = onBuy;
            NameLabel.nonLocalizedText = Strings.GetString(_itemPackRef.Get_lid());
            // The weapon check runs first, so an item that matches both types gets a weapon plate.
            // Items that match neither type get no plate.
            foreach (var storeItem in _itemPackRef.storeItems) {
                var item = storeItem.item;
                if (item is PlayerWeaponRef) {
                    AddWeaponPlate(storeItem, item as WeaponRef);
                } else if (item is ICountableRef) {
                    AddCountablePlate(storeItem, item as ICountableRef);
                }
            }
            // The button reports the chosen currency and price to OnBuy.
            _buyButton = StoreBuyButton.CreateButton(_itemPackRef, BuyButtonOffset, OnBuy);
            Resize();
        }

        /// <summary>
        /// Gives the plate its non-highlighted look. LimitedTimeOfferDialog uses this on the second
        /// pack only.
        /// </summary>
        public void TurnOffHighlight() {
            NameGlow.gameObject.SetActive(false);
            NameLabel.gameObject.GetComponent<UILabel>().applyGradient = false;
            Border.color = BorderBlueColor;
        }

        private void AddWeaponPlate(StoreItemRef storeItem, WeaponRef weaponRef) {
            var plate = ItemPackContentWeaponPlate.Create();
            Utils.PlaceUnder(plate.gameObject, WeaponsGrid.transform);
            plate.Init(storeItem);
            _weaponPlates.Add(plate);
            // The third Setup value grows with the plate count (0.1, 0.2, 0.3 for the first three
            // weapon plates). Countable plates add 0.3 to it (0.4, 0.5, ...).
            var anim = plate.gameObject.AddComponent<UIAnimationScaleAbsolute>();
            anim.Setup(
                1.0f, 0.001f,
                _weaponPlates.Count * 0.1f,
                0.2f,
                Interpolators.EasingType.CircularOut
            );
        }

        private void AddCountablePlate(StoreItemRef storeItem, ICountableRef countableRef) {
            var plate = ItemPackContentCountablePlate.Create();
            Utils.PlaceUnder(plate.gameObject, CountablesGrid.transform);
            plate.Init(storeItem);
            _countablesPlates.Add(plate);
            var anim = plate.gameObject.AddComponent<UIAnimationScaleAbsolute>();
            anim.Setup(
                1.0f, 0.001f,
                _countablesPlates.Count * 0.1f + 0.3f,
                0.2f,
                Interpolators.EasingType.CircularOut
            );
        }

        /// <summary>
        /// Width per plate is the widget width minus both side margins minus one margin per plate,
        /// divided by the plate count and capped at 400. Example: width 900, SideMargin 100, two
        /// weapon plates with margin 50 gives (900 - 200 - 100) / 2 = 300. The grid cell is then
        /// 350, so Reposition places plates 350 apart.
        /// </summary>
        private void Resize() {
            var weaponPacksAmount = _weaponPlates.Count;
            var weaponItemWidth = (int)((_widget.width - SideMargin * 2 - weaponPacksAmount * WeaponPlatesMargin) / (float)weaponPacksAmount);
			weaponItemWidth = Mathf.Min(weaponItemWidth, 400);
            _weaponPlates.ForEach(p => p.SetWidth(weaponItemWidth));
            WeaponsGrid.cellWidth = weaponItemWidth + WeaponPlatesMargin;
            WeaponsGrid.Reposition();

            var countablePacksAmount = _countablesPlates.Count;
            var countablesItemWidth = (int)((_widget.width - SideMargin * 2 - countablePacksAmount * CountablesPlatesMargin) / (float)countablePacksAmount);
			countablesItemWidth = Mathf.Min(countablesItemWidth, 400);
            _countablesPlates.ForEach(p => p.SetWidth(countablesItemWidth));
            CountablesGrid.cellWidth = countablesItemWidth + CountablesPlatesMargin;
            CountablesGrid.Reposition();
        }

        /// <summary>
        /// Passes Buy as the TryToBuy callback, so the purchase and the UI changes happen only when
        /// that callback runs.
        /// </summary>
        private void OnBuy(string currency, long price) {
            Env.play.TryToBuy(_itemPackRef, currency, price, true, Buy);
        }

        /// <summary>
        /// Uses the stored _itemPackRef, not the itemPack argument.
        /// </summary>
        private void Buy(StoreItemRef itemPack, string currency, long price, bool withConversion) {
            Env.play.BuyItemPack(_itemPackRef, currency, price, withConversion);
            GameMessenger.Get<MessageItemBought>().Send(_itemPackRef.id, currency);
            // Hiding the button removes it from view while the animation plays.
            _buyButton.gameObject.SetActive(false);
            // Rescan runs before picking the longest animation. onFinish is set before Play, so
            // the dialog and _onBuy wait until that animation ends.
            BuyAnimation.Rescan();
            var anim = BuyAnimation.collectedAnimations.GetLongest();
            if (anim != null) {
                anim.onFinish = OnBuyComplete;
            } else {
                OnBuyComplete();
            }
            BuyAnimation.Play();
        }

        private void OnBuyComplete() {
            StoryDialog.Create(Strings.GetString("LID_AFTER_BUYING_ITEM_PACK_TITLE"), Strings.GetString("LID_AFTER_BUYING_ITEM_PACK_TEXT"));
            LangUtils.InvokeEvent(_onBuy);
        }

        /// <summary>
        /// Init reads _widget, so this cache must already be filled when Init is called.
        /// </summary>
        void Awake() {
            _widget = GetComponent<UIWidget>();
        }
    }
}
