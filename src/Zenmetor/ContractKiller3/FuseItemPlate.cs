/*
 * Selectable tile for one item offered as fuse material, holding how many copies of it are chosen
 * in a FuseItemData. Init fills the icon, power, level, star and xp labels and sets the maximum
 * count. Refresh receives whether adding is allowed and whether the target is overpowered, and
 * shows or hides the plus, minus and fade elements. OnPlus, OnClick and OnMinus change the count
 * through SetCount, which clamps it, and then report the plate to the onChange callback; they do
 * not re-run Refresh, so button visibility follows the next Refresh call.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class FuseItemPlate : MonoBehaviour
	{
        public float InactiveRootWidgetAlpha = 1.0f;
        public float HighlightedFrameAlpha = 0.34f;
        
        public UIWidget Frame;
        public UIWidget RootWidget;
        
        public GameObject PowerBlock;
        public LabelLocalization PowerLabel;
        
        public GameObject LevelBlock;
        public LabelLocalization LevelLabel;
        
        public Color PowerColor;
        public Color UpgradedPowerColor;

        public ItemStarsPlate Stars;

        public GameObject AmountBlock;
        public LabelLocalization AmountLabel;

        public LabelLocalization AmountMaxLabel;
        public LabelLocalization XpLabel;

        public GameObject ButtonPlus;
		public GameObject ButtonMinus;
        public GameObject FadePlate;

        public UIAnimationAutoPlay OverpoweredAnimation;
        public UIAnimationAutoPlay InsufficientSlotsAnimation;

        public UIWidgetOverflow IconOffset;
        public StoreItemIcon Icon;

        public FuseItemData FuseItem { get; private set; }

        /// <summary>
        /// Optional callback run after a successful plus; it is dropped once it returns true, so
        /// returning false keeps it for the next plus.
        /// </summary>
        private Func<bool> _oneTimeOnPlusAction = null;
        /// <summary>
        /// Upper bound for FuseItem.count; SetCount clamps every count to the range 0 to _maxCount.
        /// </summary>
        private long _maxCount = 0;
        private bool _addEnabled = false;
        private bool _overpowered = false;
        private Action<FuseItemPlate> _onChange;
        private bool _isCountable;
        private long _xpPerItem;

        public void Init(EntityRef itemForFuse, int itemInventoryIndex, EntityRef fusedItem, int fusedItemInventoryIndex, Action<FuseItemPlate> onChange)
		{
            // Only countable items and support drone weapons show the amount block in SetCount.
            _isCountable = fusedItem is ICountableRef || fusedItem is SupportDroneWeaponRef;
            
            FuseItem = new FuseItemData();
            FuseItem.id = fusedItem.id;
            FuseItem.inventoryIndex = fusedItemInventoryIndex;
            FuseItem.count = 0;
            
            // The cap comes from the rules for this pair of inventory slots and the fused item.
            _maxCount = Env.play.rules.GetItemFuseCountMax(itemInventoryIndex, fusedItem, fusedItemInventoryIndex);

            _onChange = onChange;

            string itemIconPrefabPath = Env.play.GetFuseIconPath(fusedItem);
            string itemIconPack = Env.play.GetFuseIconPack(fusedItem);

            Icon.Init(itemIconPrefabPath, itemIconPack, fusedItem, null);
            // The offset is applied only when the icon actually produced a child object.
            if (Icon.transform.childCount > 0)
            {
                IconOffset.FindWidget(Icon.transform.GetChild(0).gameObject);
                IconOffset.Overflow();
            }
            
            long power = 0;
            int level = 0;
            
            // Drone weapons take power and level from their inventory slot; other items show power
            // only, so level stays 0 and the level block is hidden.
            if (fusedItem is SupportDroneWeaponRef)
            {
                power = Env.play.GetShownPower(fusedItem as SupportDroneWeaponRef, FuseItem.inventoryIndex);
                level = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(fusedItem,
                    FuseItem.inventoryIndex).level;
            }
            else
            {
                power = Env.play.GetShownPower(fusedItem);
            }
            
            PowerBlock.SetActive(power > 0);
            if (power > 0)
            {
                PowerLabel.label.color = !Env.play.IsWeaponUpgraded(FuseItem.id, FuseItem.inventoryIndex)
                    ? PowerColor
                    : UpgradedPowerColor;
                PowerLabel.nonLocalizedText = UIUtil.ToShortString(power);
            }
            
            LevelBlock.SetActive(level > 0);
            if (level > 0)
            {
                // Level 1 uses the plain power color and any higher level uses the upgraded color.
                LevelLabel.label.color = level <= 1 ? PowerColor : UpgradedPowerColor;
                LevelLabel.nonLocalizedText = UIUtil.ToShortString(level);
            }
            
            LevelBlock.transform.SetLocalY(!Stars.gameObject.activeSelf ? 95 : 54);

            Stars.SetCount(fusedItem);
            
            _xpPerItem = Env.play.rules.GetItemFuseXp(itemForFuse, fusedItem, FuseItem.inventoryIndex);
            XpLabel.nonLocalizedText = UIUtil.ToShortString(_xpPerItem);
            
            // Starts at zero so the labels and frame reflect an empty selection.
            SetCount(0);
		}
        
        public void Refresh(bool addEnabled, bool overpowered)
        {
            _addEnabled = addEnabled;
            _overpowered = overpowered;
            
            // Plus needs the target not overpowered, adding allowed and the count below the cap;
            // minus needs at least one chosen.
            ButtonPlus.SetActive(!_overpowered && _addEnabled && FuseItem.count < _maxCount);
			ButtonMinus.SetActive(FuseItem.count > 0);

            FadePlate.SetActive((_overpowered || !_addEnabled) && FuseItem.count == 0);

            if (RootWidget != null)
            {
                // && binds tighter than ||, so the plate is fully opaque when adding is possible
                // or anything is already chosen; for example, an overpowered plate with count 2
                // stays opaque.
                RootWidget.alpha = (!_overpowered && _addEnabled || FuseItem.count != 0) ? 1 : InactiveRootWidgetAlpha;
            }
        }

        public void OnPlus()
        {
            // At the cap nothing happens, not even the feedback animations.
            if (FuseItem.count >= _maxCount)
            {
                return;
            }
            
            // Blocked slots take priority over the overpowered animation, and in either blocked
            // case the count below is left unchanged.
            if (!_addEnabled && InsufficientSlotsAnimation != null)
            {
                InsufficientSlotsAnimation.Play();
            }
            else if (_overpowered && OverpoweredAnimation != null)
            {
                OverpoweredAnimation.Play();
            }
            
            if (!_overpowered && _addEnabled)
            {
                SetCount(FuseItem.count + 1);
                
                LangUtils.InvokeEvent(_onChange, this);
                CheckForOneTimePlusAction();
            }
        }

        public void OnClick()
        {
            OnPlus();
        }

		public void OnMinus()
		{
            // Going below zero is clamped by SetCount, so minus at 0 keeps 0 but still reports a
            // change.
            SetCount(FuseItem.count - 1);
            
            LangUtils.InvokeEvent(_onChange, this);
        }

        public void SetCount(long count)
        {
            // Example: with _maxCount 3, a count of 5 becomes 3 and a count of -1 becomes 0.
            FuseItem.count = Utils.LongClamp(count, 0, _maxCount);

            AmountBlock.SetActive(_isCountable);
            AmountLabel.nonLocalizedText = FuseItem.count.ToString();
            AmountMaxLabel.nonLocalizedText = _maxCount.ToString();
            // Anchors are refreshed because the label texts have just changed.
            foreach (UIWidget widget in AmountBlock.GetComponentsInChildren<UIWidget>())
            {
                widget.UpdateAnchors();
            }

            var playAlpha = FuseItem.count > 0;
            
            // Animates the frame alpha from its current value toward HighlightedFrameAlpha when
            // anything is chosen, or toward 0 otherwise; AddMissingComponent reuses one animation
            // component across calls.
            NGUITools.AddMissingComponent<UIAnimationAlpha>(Frame.gameObject).
            Setup(
                Frame.alpha,
                playAlpha ? HighlightedFrameAlpha : 0,
                0f, 
                0.3f, 
                Interpolators.EasingType.Linear).ForcePlay();
        }
        
        public void SetOneTimeOnPlusEvent(Func<bool> action)
        {
            _oneTimeOnPlusAction = action;
        }

        private void CheckForOneTimePlusAction()
        {
            if (_oneTimeOnPlusAction != null && _oneTimeOnPlusAction())
            {
                _oneTimeOnPlusAction = null;
            }
        }
    }
}
