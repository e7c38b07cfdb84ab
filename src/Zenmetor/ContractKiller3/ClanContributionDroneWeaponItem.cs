/*
 * Drives one selectable drone-weapon plate on the clan contribution screen. Init reads an
 * inventory slot and caps the selectable count at the owned amount, minus one if that weapon is
 * equipped. It then fills the icon, level, stars and XP labels. The plus, click and minus handlers
 * change the count through SetCount, which clamps it and animates the frame, and then pass the
 * plate to the onChange callback so the owning page can re-evaluate. Refresh is called from
 * outside with whether more may be added, and sets the buttons, fade plate and root alpha from the
 * stored count and cap.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	using Object = UnityEngine.Object;

	public class ClanContributionDroneWeaponItem : MonoBehaviour
	{
	    /// <summary>
	    /// Holds the id, inventory index and chosen count that the page reads back for
	    /// contribution; a new object replaces it on each Init.
	    /// </summary>
	    public ClanContributionDroneWeaponData DroneWeaponItem { get; private set; }

		public UIWidget Frame;
	    public UIWidget RootWidget;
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
		public UIWidgetOverflow IconOffset;
		public StoreItemIcon Icon;

		/// <summary>
		/// Alpha given to RootWidget when nothing more may be added and this plate's count is zero;
		/// the default 1 means no dimming unless it is set in the inspector.
		/// </summary>
		public float InactiveRootWidgetAlpha = 1.0f;
		/// <summary>
		/// Target alpha that SetCount fades the frame to while the count is above zero; otherwise
		/// the frame fades to 0.
		/// </summary>
		public float HighlightedFrameAlpha = 0.34f;
			
		/// <summary>
		/// Last permission passed to Refresh; OnPlus will not increment while it is false.
		/// </summary>
		private bool _canAddMore = true;
		/// <summary>
		/// Tried after each successful increment and cleared once it returns true, so it keeps
		/// firing until it reports true.
		/// </summary>
		private Func<bool> _oneTimeOnPlusAction;
		private long _maxCount;
		private Action<ClanContributionDroneWeaponItem> _onChange;
		
		public void Init(int inventoryIndex, Action<ClanContributionDroneWeaponItem> onChange)
		{
            string droneWeaponId = Env.play.rules.gameState.Inventory.GetSupportDroneWeaponId(inventoryIndex);
            _maxCount = Env.play.rules.gameState.Inventory.GetSupportDroneWeaponCount(inventoryIndex);
            // An equipped weapon holds back one copy: for example, 3 owned with one equipped gives
            // a cap of 2.
            if (Env.play.rules.gameState.Inventory.IsSupportDroneWeaponEquipped(inventoryIndex))
            {
                _maxCount -= 1;
            }
		
			DroneWeaponItem = new ClanContributionDroneWeaponData ();
			DroneWeaponItem.id = droneWeaponId;
			DroneWeaponItem.inventoryIndex = inventoryIndex;
			DroneWeaponItem.count = 0;
			_onChange = onChange;

            var droneWeaponRef = Env.play.reference.Get<SupportDroneWeaponRef>(droneWeaponId);
            var storeItemRef = Env.play.GetStoreItemFor(droneWeaponRef);
            string icon = droneWeaponRef.store_icon;
            // The icon pack comes from the store item when one exists, falling back to the weapon
            // reference's own pack id.
            string iconPackId = storeItemRef != null ? storeItemRef.Get_icon_pack_id() : droneWeaponRef.pack_id;
            
			Icon.Init(icon, iconPackId, droneWeaponRef, null);
			// The offset is only adjusted when Icon.Init produced a child object to measure.
			if (Icon.transform.childCount > 0)
			{
				IconOffset.FindWidget(Icon.transform.GetChild(0).gameObject);
				IconOffset.Overflow();
			}

			var dwLevelRef = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(droneWeaponRef, inventoryIndex);
			int level = dwLevelRef.level;
            
            AmountMaxLabel.nonLocalizedText = _maxCount.ToString();
			LevelBlock.SetActive(level > 0);
			if(level > 0)
			{
				// Level 1 uses PowerColor; any higher level uses UpgradedPowerColor.
				LevelLabel.label.color = level <= 1 ? PowerColor : UpgradedPowerColor;
				LevelLabel.nonLocalizedText = UIUtil.ToShortString(level);
			}
            Stars.SetCount(droneWeaponRef);
		    XpLabel.nonLocalizedText = dwLevelRef.fusion_value_for_drone_weapon.ToString();
			
			// Starting at zero also sets AmountLabel and fades the frame out.
			SetCount(0);
		}

        /// <summary>
        /// Plus shows only when adding is allowed and the count is under the cap, and minus only
        /// when the count is above zero; the fade plate and dimmed alpha mark a plate that can't be
        /// added to and has nothing chosen.
        /// </summary>
        public void Refresh(bool canAddMore)
		{
            _canAddMore = canAddMore;
			ButtonPlus.SetActive(_canAddMore && DroneWeaponItem.count < _maxCount);
			ButtonMinus.SetActive(DroneWeaponItem.count > 0);
			FadePlate.SetActive(!_canAddMore && DroneWeaponItem.count == 0);
			if (RootWidget != null)
			{
				RootWidget.alpha = _canAddMore || DroneWeaponItem.count != 0 ? 1.0f : InactiveRootWidgetAlpha;
			}
		}

		public void OnPlus()
		{
			// The cap is checked first, so a full plate fires neither onChange nor the one-time
			// action.
			if (DroneWeaponItem.count >= _maxCount)
			{
				return;
			}

			if (_canAddMore)
			{
			    SetCount(DroneWeaponItem.count + 1);
				_onChange.InvokeEvent(this);

				CheckForOneTimePlusAction();
			}
		}
			
		/// <summary>
		/// Tapping the plate body acts like the plus button.
		/// </summary>
		public void OnClick()
		{
			OnPlus();
		}
		
		public void OnMinus()
		{
            // Going below zero is clamped back to 0 by SetCount, but onChange still fires.
            SetCount(DroneWeaponItem.count - 1);
			_onChange.InvokeEvent(this);
		}
		
		public void SetCount(long count)
		{
            // Clamps into 0.._maxCount: with a cap of 2, a request for 3 stores 2 and a request
            // for -1 stores 0.
            DroneWeaponItem.count = Utils.LongClamp(count, 0, _maxCount);
			
			AmountLabel.nonLocalizedText = DroneWeaponItem.count.ToString();
			
			// Re-anchors every widget under AmountBlock after the amount text changes.
			var widgets = AmountBlock.GetComponentsInChildren<UIWidget>();
			foreach (var widget in widgets)
			{
				widget.UpdateAnchors();
			}

			bool isCurrentCountValid = DroneWeaponItem.count > 0;
			// Fades the frame from its current alpha toward HighlightedFrameAlpha when the count
			// is positive, else toward 0, and adds the animation component on first use.
			NGUITools.AddMissingComponent<UIAnimation.UIAnimationAlpha>(Frame.gameObject).Setup(Frame.alpha, isCurrentCountValid ? HighlightedFrameAlpha : 0, 0f, 0.3f, UIAnimation.Interpolators.EasingType.Linear).ForcePlay();
		}

		/// <summary>
		/// Replaces any pending one-time action; passing null cancels it.
		/// </summary>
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
