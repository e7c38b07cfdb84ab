/*
 * Small icon for one robot slot, driven by a RobotSlotPlate.IModel whose slot-selected and
 * slot-updated events make it redraw. Refresh sets the highlight colour, moves to the Locked,
 * Available or Equipped position, and reloads the banner only when the equipped robot changes.
 * Equip asks the model to change this slot.
 */
using UnityEngine;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    public class RobotSlotIcon : UIElement
    {
        public RobotSlotPlate.Status status;

        public UIPositionsSwitcher positions;

        public GameObjectFromBundles icon;

        public ColorizableElements colors;

        RobotSlotPlate.IModel _model;
        InternedString _slotId;
        InternedString _cachedIconRobotId;

        public static RobotSlotIcon Create(Transform parent) {
            return CreateNGUI<RobotSlotIcon>("GUI/Menu/Prefabs/RobotSlotIcon", parent);
        }
        public void Init(InternedString slotId, RobotSlotPlate.IModel model) {
            // Unhooks from any earlier model so a re-initialised icon isn't driven by two models;
            // OnDestroy does the same.
            if (_model != null) {
                _model.slotSelected -= OnSlotSelected;
                _model.slotUpdated -= OnSlotUpdated;
            }

            _model = model;

            _model.slotUpdated += OnSlotUpdated;
            _model.slotSelected += OnSlotSelected;

            _slotId = slotId;
            Refresh();

        }

        void OnDestroy() {
            if (_model != null) {
                _model.slotSelected -= OnSlotSelected;
                _model.slotUpdated -= OnSlotUpdated;
            }
        }

        public void Equip() {
            _model.Change(_slotId);
        }

        public void Refresh() {
            if (_model == null)
                return;

            var equippedRobotRefId = _model.GetEquippedRobotId(_slotId);
            var selectedSlotRefId = _model.GetSelectedSlotId();
            // True only when another slot is selected, which gives colour 0; no selection or this
            // slot selected gives colour 1.
            var isItemSelected = !selectedSlotRefId.IsNullOrEmpty() && selectedSlotRefId != _slotId;

            colors.ApplyColor(0, isItemSelected ? 0 : 1);
            

            if (_model.IsLocked(_slotId))
                status = RobotSlotPlate.Status.Locked;
            else 
                status = equippedRobotRefId.IsNullOrEmpty() ? RobotSlotPlate.Status.Available : RobotSlotPlate.Status.Equipped;

            // The status value doubles as position index: Locked 0, Available 1, Equipped 2.
            positions.SetPositionNumber((int)status);

            if (equippedRobotRefId != _cachedIconRobotId)
            {
                icon.Init(_model.GetBanner(_slotId));
                _cachedIconRobotId = equippedRobotRefId;
            }
        }

        void OnSlotUpdated(InternedString slotId) {
            if (_slotId == slotId)
                Refresh();
        }

        /// <summary>
        /// Any selection can change every icon's colour, so all icons refresh; updates refresh only
        /// the matching slot.
        /// </summary>
        void OnSlotSelected(InternedString slotId) {
            Refresh();
        }
    }
}
