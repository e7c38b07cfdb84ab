/*
 * Plate for one robot slot showing its name, power, tier stars, a hint and an icon, driven by an
 * IModel that also raises slot-selected and slot-updated events. Init moves the event handlers to
 * the new model and refreshes; the buttons forward Change or Upgrade for this slot to the model.
 * In regular display the status comes from the lock state and power and selects both layout
 * position and colour. While any slot is selected, every plate switches to a folded layout that
 * highlights only the selected one.
 */
using UnityEngine;
using Zenmetor.AOps;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    public class RobotSlotPlate : UIElement
    {
        /// <summary>
        /// Slot data and actions shared by the slot plates and RobotSlotIcon, which redraw on its
        /// two events.
        /// </summary>
        public interface IModel {
            InternedString GetEquippedRobotId(InternedString slotId);
            string GetName(InternedString slotId);
            string GetLockHint(InternedString slotId);
            string GetAvailableHint(InternedString slotId);
            long GetPower(InternedString slotId);
            float GetTier(InternedString slotId);
            bool IsLocked(InternedString slotId);
            IFunc<GameObject> GetIcon(InternedString slotId);
            IFunc<GameObject> GetBanner(InternedString slotId);
            InternedString GetSelectedSlotId();
            void Change(InternedString slotId);
            void Upgrade(InternedString slotId);
            event System.Action<InternedString> slotSelected;
            event System.Action<InternedString> slotUpdated;
        }

        /// <summary>
        /// Cast to ints for layout positions and colour indices, so the order matters: Locked 0
        /// through Folded 5.
        /// </summary>
        public enum Status {
            Locked,
            Available,
            Equipped,
            Hidden,
            Default,
            Folded
        }

        /// <summary>
        /// Colour group index for ColorizableElements: 0 for regular plates, 1 for folded ones.
        /// </summary>
        enum ColorGroup
        {
            Default,
            Folded
        }

        /// <summary>
        /// Colour within the folded group; 1 marks the selected slot.
        /// </summary>
        enum FoldedStatus
        {
            Default,
            Selected
        }

        public LabelLocalization name;
        public LabelLocalization power;
        public ItemStarsPlate stars;
        public ColorizableElements colors;
        public UIPositionsSwitcher positions;
        public GameObject hintGroup;
        public LabelLocalization hint;
        public Status status;
        public UIEventTrigger upgradeButton;
        public UIEventTrigger changeButton;
        public UIEventTrigger equipButton;
        public GameObjectFromBundles iconRoot;

        /// <summary>
        /// Robot id whose icon was last loaded; an icon reload happens only when the equipped robot
        /// id differs.
        /// </summary>
        InternedString _cachedRobotIdIcon;
		
        IModel _model;
        InternedString _slotId;

        public static RobotSlotPlate Create(Transform parent) {
            return CreateNGUI<RobotSlotPlate>("GUI/Menu/Prefabs/RobotSlotPlate", parent);
        }

        void Awake() {
            upgradeButton.onClick.Add(new EventDelegate(OnUpgradeClicked));
            changeButton.onClick.Add(new EventDelegate(OnChangeClicked));
            equipButton.onClick.Add(new EventDelegate(OnEquipClicked));

            // If no model is bound yet, HandleRegularStatus only moves the plate to the Default
            // position.
            SetStatus(Status.Default);
        }
        void OnDestroy() {
            if (_model != null) {
                _model.slotUpdated -= OnSlotUpdated;
                _model.slotSelected -= OnSlotSelected;
            }
        }
        public void Init(InternedString slotId, IModel infoProvider) {
            // Unhooks from any earlier model so a reused plate doesn't keep handlers on two
            // models; OnDestroy does the same.
            if (_model != null) {
                _model.slotUpdated -= OnSlotUpdated;
                _model.slotSelected -= OnSlotSelected;
            }

            _model = infoProvider;

            _model.slotUpdated += OnSlotUpdated;
            _model.slotSelected += OnSlotSelected;

            _slotId = slotId;
            Refresh();
        }
        /// <summary>
        /// Refresh then overwrites the stored status: with a model it derives Locked, Available or
        /// Equipped, and without one it sets Default.
        /// </summary>
        public void SetStatus(Status status) {
            this.status = status;
            Refresh();
        }
        [ContextMenu("Refresh")]
        public void Refresh() {
            HandleRegularStatus();
        }

        void OnSlotSelected(InternedString obj) {
            // Any non-empty selection folds this plate, whichever slot was chosen; clearing the
            // selection returns it to the regular display through Refresh.
            if (!_model.GetSelectedSlotId().IsNullOrEmpty())
            {
                status = Status.Folded;
                HandleFoldedStatus();
            }
            else
                Refresh();
        }
        
        void OnSlotUpdated(InternedString slotId) {
            if (slotId == _slotId)
                Refresh();
        }
        void OnChangeClicked() {
            if (_model != null)
                _model.Change(_slotId);
        }

        void OnUpgradeClicked() {
            if (_model != null)
                _model.Upgrade(_slotId);
        }
        void OnEquipClicked() {
            OnChangeClicked();
        }

        void HandleRegularStatus() {
            if (_model == null) {
                status = Status.Default;
                positions.SetPositionNumber((int)status);
                return;
            }

            var tier = _model.GetPower(_slotId);

            name.nonLocalizedText = _model.GetName(_slotId);
            power.nonLocalizedText = tier.ToShortString();
            stars.SetCount(_model.GetTier(_slotId));

            if (_model.IsLocked(_slotId)) {
                status = Status.Locked;
                hint.nonLocalizedText = _model.GetLockHint(_slotId);
            } else {
                // Non-zero power means Equipped, zero means Available with the available hint;
                // e.g. an unlocked slot with power 0 shows Available.
                status = tier != 0 ? Status.Equipped : Status.Available;                
                if(status == Status.Available)
                    hint.nonLocalizedText = _model.GetAvailableHint(_slotId);
            }

            positions.SetPositionNumber((int)status);
            // Status here is never Folded, so colour group 0 is used, indexed by status.
            colors.ApplyColor((int)GetColorGroup(), (int)status);
            var newRobotRefId = _model.GetEquippedRobotId(_slotId);
            if (newRobotRefId != _cachedRobotIdIcon)
            {
                iconRoot.Init(_model.GetIcon(_slotId));
                _cachedRobotIdIcon = newRobotRefId;
            }
        }

        void HandleFoldedStatus() {
            var colorGroup = GetColorGroup();
            var foldedStatus = GetFoldedStatus();
            colors.ApplyColor((int)colorGroup, (int)foldedStatus);
            // Folded is 5, so the plate takes layout position 5 while its colour comes from the
            // folded group.
            positions.SetPositionNumber((int)status);
        }

        ColorGroup GetColorGroup()
        {
            return status == Status.Folded ? ColorGroup.Folded : ColorGroup.Default;
        }

        FoldedStatus GetFoldedStatus()
        {
            // Only the plate whose slot id equals the model's selected slot id gets the Selected
            // colour.
            return _model.GetSelectedSlotId() == _slotId ? FoldedStatus.Selected : FoldedStatus.Default;
        }
    }
}
