/*
 * Modal dialog listing what an IAP purchase grants as a scrolling row of plates, with the price on
 * the buy button. Create stores the IAP, reward, price and callbacks, then runs Init. Start calls
 * Fill. Fill adds one plate for the IAP's own store item and one per item in the reward pack. It
 * then centres short rows and shows the group for the before-buy or after-buy variant. Buy and OK
 * both run the OK callback. Close runs the cancel callback.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/IAPPurchaseRewardDialog";

        public enum Type
        {
            BeforeBuy,
            AfterBuy
        }

        public UIGrid Grid;
        public UIScrollView ScrollView;
        public ProgressDotsControl DotsControl;
        public int DotsAmount;
        public LabelLocalization BuyButtonLabel;

        public string PlayerWeaponPlatePrefabPath;
        public string ConsumablePlatePrefabPath;
        public string DroneWeaponPlatePrefabPath;
        public string CraftPartPlatePrefabPath;
        public string CurrencyPlatePrefabPath;

        public Transform ShiftableTransform;
        public float[] HorzShiftForPlates;

        public Transform[] Groups;

        private Type _type;
        private IAPRef _iap;
        private IAPRewardRef _rewardRef;
        private string _price;
        private Action _onCancel;
        private Action _onOK;

        /// <summary>
        /// The fields are set before Init, and Fill reads them later from Start.
        /// </summary>
        public static IAPPurchaseRewardDialog Create(Type type, IAPRef iap, IAPRewardRef rewardRef, string price, Action onOK, Action onCancel)
        {
            IAPPurchaseRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as IAPPurchaseRewardDialog;
            dialog._iap = iap;
            dialog._type = type;
            dialog._rewardRef = rewardRef;
            dialog._price = price;
            dialog._onCancel = onCancel;
            dialog._onOK = onOK;
            dialog.Init();

            return dialog;
        }

        public override void Init()
        {
            base.Init();

            // Dots are created once and stay hidden until Fill shows them. They are hidden again
            // when the row is short enough to shift.
            DotsControl.Create(DotsAmount);
            DotsControl.gameObject.SetActive(false);
        }

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        private void Start()
        {
            Fill();
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Keeps the progress dots in step with the horizontal scrollbar value.
        /// </summary>
        public void OnScrollValueChange()
        {
            DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
        }

        /// <summary>
        /// The dialog is destroyed before the callback runs.
        /// </summary>
        public void OnClosePressed()
        {
            Destroy();
            _onCancel.Invoke();
        }

        /// <summary>
        /// Behaves the same as OnOKPressed. The two handlers likely serve buttons in different
        /// groups.
        /// </summary>
        public void OnBuyPressed()
        {
            Destroy();
            _onOK.Invoke();
        }

        public void OnOKPressed()
        {
            Destroy();
            _onOK.Invoke();
        }

        /// <summary>
        /// Old grid children are cleared before the new plates are added. The grid is repositioned
        /// and the scroll reset before the shift is applied.
        /// </summary>
        private void Fill()
        {
            DotsControl.gameObject.SetActive(true);
            Grid.transform.DestroyChildren();

            int platesCount = AddPlates();
            Grid.Reposition();

            ScrollView.ResetPosition();

            UpdateDialogForSmallPlatesCount(platesCount);

            BuyButtonLabel.nonLocalizedText = _price;

            SetupDialogType();
        }

        /// <summary>
        /// The count includes the IAP's own item plus every pack item, whether or not a plate
        /// prefab matched each one.
        /// </summary>
        private int AddPlates()
        {
            StoreItemRef item = Env.play.reference.Get<StoreItemRef>(_iap.Get_store_item_id());
            AddRewardPlate(item);

            ItemPackRef pack = Env.play.reference.Get<ItemPackRef>(_rewardRef.pack_id);
            foreach (StoreItemRef storeItemRef in pack.storeItems)
            {
                AddRewardPlate(storeItemRef);
            }

            return pack.storeItems.Count + 1;
        }

        /// <summary>
        /// Applies the shift only when the count fits the shift table. For example, with three
        /// shifts and a count of 2, the row moves right by the second entry and the dots hide. A
        /// count of 4 changes nothing. The count is at least 1, so the index is never negative.
        /// Fill runs once from Start, so the shift is added once.
        /// </summary>
        private void UpdateDialogForSmallPlatesCount(int platesCount)
        {
            if (HorzShiftForPlates != null && platesCount <= HorzShiftForPlates.Length)
            {
                ShiftableTransform.localPosition += HorzShiftForPlates[platesCount - 1] * Vector3.right;

                DotsControl.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Item kinds are tested in order and the first match picks the prefab. An item matching
        /// none gets no plate.
        /// </summary>
        private void AddRewardPlate(StoreItemRef storeItemRef)
        {
            GameObject plate = null;

            if (IsPlayerWeapon(storeItemRef))
            {
                plate = Utils.LoadAndInstantiate(PlayerWeaponPlatePrefabPath);
            }
            else if (IsPlayerCountable(storeItemRef))
            {
                plate = Utils.LoadAndInstantiate(ConsumablePlatePrefabPath);
            }
            else if (IsDroneWeapon(storeItemRef))
            {
                plate = Utils.LoadAndInstantiate(DroneWeaponPlatePrefabPath);
            }
            else if (IsCraftPart(storeItemRef))
            {
                plate = Utils.LoadAndInstantiate(CraftPartPlatePrefabPath);
            }
            else if (IsCurrency(storeItemRef))
            {
                plate = Utils.LoadAndInstantiate(CurrencyPlatePrefabPath);
            }

            if (plate == null)
            {
                return;
            }

            Utils.PlaceUnderAndApplyLayer(plate, Grid.transform);

            IAPPurchaseRewardPlate rewardPlate = plate.GetComponent<IAPPurchaseRewardPlate>();
            rewardPlate.Init(storeItemRef);
            rewardPlate.SetScrollView(ScrollView);
        }

        private static EntityRef GetItemRef(StoreItemRef storeItemRef)
        {
            return storeItemRef.item;
        }

        private static bool IsPlayerWeapon(StoreItemRef storeItemRef)
        {
            EntityRef item = GetItemRef(storeItemRef);
            return item is PlayerWeaponRef;
        }

        private static bool IsPlayerCountable(StoreItemRef storeItemRef)
        {
            EntityRef item = GetItemRef(storeItemRef);
            // Fused items are excluded even if they are countable. Armor counts as a consumable
            // here.
            if (item is IFusedItemRef)
            {
                return false;
            }
            return item is ICountableRef || item is ArmorRef;
        }

        private static bool IsCurrency(StoreItemRef storeItemRef)
        {
            EntityRef item = GetItemRef(storeItemRef);
            return item is CurrencyRef;
        }

        private static bool IsDroneWeapon(StoreItemRef storeItemRef)
        {
            EntityRef item = GetItemRef(storeItemRef);
            return item is SupportDroneWeaponRef;
        }

        private static bool IsCraftPart(StoreItemRef storeItemRef)
        {
            EntityRef item = GetItemRef(storeItemRef);
            return item is CraftPartRef;
        }

        /// <summary>
        /// The enum value indexes Groups, with BeforeBuy at 0 and AfterBuy at 1. Groups needs both
        /// entries in that order.
        /// </summary>
        private void SetupDialogType()
        {
            foreach (Transform group in Groups)
            {
                group.gameObject.SetActive(false);
            }

            Groups[(int)_type].gameObject.SetActive(true);
        }
    }
}
