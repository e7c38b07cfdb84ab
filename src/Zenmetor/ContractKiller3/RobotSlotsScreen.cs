/*
 * Shows a robot-slots screen made of a grid of slot plates, a row of slot icons and a scrollable
 * grid of robot selection plates, all fed by one IModel. The public Init prepares the default
 * provider and hands it to the private Init. That method swaps event subscriptions, rebuilds the
 * three grids and then refreshes the power block. Plates and icons are cached per id and reused
 * across inits; ids missing from the new model are only deactivated. The model's change-item event
 * opens the hideable panel and scrolls to the equipped robot, and its slot-updated event hides the
 * panel again.
 */
using System.Collections.Generic;
using System.Text;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.StringInterning;
//! [prefab_RobotSlotsScreen]
namespace Zenmetor.ContractKiller3
{
    public class RobotSlotsScreen: BaseScreen
    {
        /// <summary>
        /// The members slotUpdated and GetEquippedRobotId are used on IModel below but not declared
        /// here, so they come from these two inherited plate interfaces.
        /// </summary>
        public interface IModel : RobotSelectionPlate.IModel, RobotSlotPlate.IModel
        {
            bool SkipCommandWhileEquippingRobot { get; set; }

            /// <summary>
            /// Event, raised when user clicks on slot to change equipped item 
            /// </summary>
            event System.Action<InternedString> changeItemRequested;

            /// <summary>
            /// GetPower returns display text, and Refresh hides powerBlock whenever that text is
            /// null or empty.
            /// </summary>
            string GetPower();
            string GetMaxPower();

            /// <summary>
            /// Each id from GetSlotsIds gets both a slot plate and a slot icon. Ids from
            /// GetAvailableRobotsIds get selection plates and are the keys OnChangeItemRequested
            /// looks up.
            /// </summary>
            IEnumerable<InternedString> GetSlotsIds();
            IEnumerable<InternedString> GetAvailableRobotsIds();
            void OpenStore();
        }

        public UnityEngine.GameObject powerBlock;

        public LabelLocalization currentPower;
        public LabelLocalization maxPower;
        public UIGrid slotsGrid;
        public UIGrid availableRobotsGrid;
        public UIGrid slotIconsGrid;
        public HideablePanel panel;
        public UIScrollView scrollView;
        public ScrollViewAutoScroll autoScroll;

        private IModel _model;
        /// <summary>
        /// Created with the screen, so every parameterless Init call reinitializes and rebinds this
        /// same instance.
        /// </summary>
        private RobotSlotsProvider _defaultModel = new RobotSlotsProvider();

        /// <summary>
        /// The capacities are only initial sizes. Entries are never removed, so an id seen under an
        /// earlier model reuses its existing object.
        /// </summary>
        private Dictionary<InternedString, RobotSlotIcon> _slotIcons = new Dictionary<InternedString, RobotSlotIcon>(3);
        private Dictionary<InternedString, RobotSlotPlate> _slots = new Dictionary<InternedString, RobotSlotPlate>(3);
        private Dictionary<InternedString, RobotSelectionPlate> _selectionPlates = new Dictionary<InternedString, RobotSelectionPlate>(5);

        public override bool HasBottomBoard
        {
            get { return false; }
        }

        /// <summary>
        /// _model stays null until this runs, so Refresh returns without doing anything before the
        /// first Init.
        /// </summary>
        public void Init()
        {
            _defaultModel.Init();
            Init(_defaultModel);
        }

        private void Start()
        {

        }

        public IModel CurrentModel
        {
            get { return _model; }
        }

        /// <summary>
        /// Returns null for an id never bound. Plates of earlier models stay cached, so a non-null
        /// result can still be an inactive plate.
        /// </summary>
        public RobotSlotPlate GetPlateOfSlot(InternedString slotId)
        {
            RobotSlotPlate slotPlate = null;
            if (_slots.TryGetValue(slotId, out slotPlate))
            {
                return slotPlate;
            }

            return null;
        }

        public RobotSelectionPlate GetRobotSelectionPlate(InternedString robotId)
        {
            RobotSelectionPlate robotPlate = null;
            if (_selectionPlates.TryGetValue(robotId, out robotPlate))
            {
                return robotPlate;
            }

            return null;
        }

        /// <summary>
        /// SetModel must run first because every Init* method reads _model. Refresh runs last,
        /// after the panel has been initialized.
        /// </summary>
        private void Init(IModel model)
        {
            SetModel(model);
            InitSlotPlates();
            InitSlotIcons();
            InitSelectionPlates();
            panel.Init(false);
            Refresh();
        }

        /// <summary>
        /// Removing both handlers from the previous model before subscribing means a repeated Init,
        /// with the same model or a new one, never delivers an event twice.
        /// </summary>
        private void SetModel(IModel model)
        {
            // Unsubscribe from old model
            if (_model != null)
            {
                _model.changeItemRequested -= OnChangeItemRequested;
                _model.slotUpdated -= OnSlotUpdated;
            }

            // Set new model
            _model = model;

            // Subscribe to new model
            _model.changeItemRequested += OnChangeItemRequested;
            _model.slotUpdated += OnSlotUpdated;
        }

        /// <summary>
        /// Activates needed slot icons and initializes them with new model's data.
        /// </summary>
        private void InitSlotIcons()
        {
            // First, deactivate previous slots
            foreach (var plate in _slotIcons)
            {
                plate.Value.gameObject.SetActive(false);
            }

            // Then, initialize plates from new model and activate them
            foreach (var slotId in _model.GetSlotsIds())
            {
                RobotSlotIcon slotIcon;
                if (!_slotIcons.TryGetValue(slotId, out slotIcon))
                {
                    // A new icon is created only for a first-seen id and is parented under the
                    // grid so that Reposition lays it out.
                    slotIcon = RobotSlotIcon.Create(slotIconsGrid.transform);
                    _slotIcons.Add(slotId, slotIcon);
                }

                // Init also runs for reused icons, so they pick up the new model's data.
                slotIcon.Init(slotId, _model);
                slotIcon.gameObject.SetActive(true);
            }

            // And, finally, reposition grid
            slotIconsGrid.Reposition();
        }

        /// <summary>
        /// Activates needed slot plates and initializes them with new model's data.
        /// </summary>
        private void InitSlotPlates()
        {
            // First, deactivate previous slots
            foreach (var plate in _slots)
            {
                plate.Value.gameObject.SetActive(false);
            }

            // Then, initialize plates from new model and activate them
            foreach (var slotId in _model.GetSlotsIds())
            {
                RobotSlotPlate slotPlate;
                if (!_slots.TryGetValue(slotId, out slotPlate))
                {
                    // As with icons, a new plate is created only for an id not yet cached, under
                    // the slots grid.
                    slotPlate = RobotSlotPlate.Create(slotsGrid.transform);
                    _slots.Add(slotId, slotPlate);
                }

                // Reused plates are re-initialized with the new model as well.
                slotPlate.Init(slotId, _model);
                slotPlate.gameObject.SetActive(true);
            }

            // And, finally, reposition grid
            slotsGrid.Reposition();
        }

        /// <summary>
        /// Activates needed selection plates and initializes them with new model's data.
        /// </summary>
        private void InitSelectionPlates()
        {
            // First, deactivate previous slots
            foreach (var plate in _selectionPlates)
            {
                plate.Value.gameObject.SetActive(false);
            }

            // Then, initialize plates from new model and activate them
            foreach (var robotId in _model.GetAvailableRobotsIds())
            {
                RobotSelectionPlate selectionPlate;
                if (!_selectionPlates.TryGetValue(robotId, out selectionPlate))
                {
                    // Selection plates are keyed by robot id, not slot id, and sit under the
                    // scrollable grid.
                    selectionPlate = RobotSelectionPlate.Create(availableRobotsGrid.transform);
                    _selectionPlates.Add(robotId, selectionPlate);
                }

                selectionPlate.Init(robotId, _model);
                selectionPlate.gameObject.SetActive(true);
            }

            // And, finally, reposition grid
            availableRobotsGrid.Reposition();
            // After the layout changes, NGUI is notified of the changed hierarchy and the scroll
            // view is reset to its start for the new content.
            NGUITools.MarkParentAsChanged(scrollView.gameObject);
            scrollView.ResetPosition();
        }

        public void OnStoreButtonClicked()
        {
            _model.OpenStore();
        }

        /// <summary>
        /// Any slot update closes the selection panel. Refresh then updates only the power text,
        /// not the individual plates.
        /// </summary>
        private void OnSlotUpdated(InternedString slotId)
        {
            panel.Hide();
            Refresh();
        }

        /// <summary>
        /// Opens the panel, then scrolls to the plate of the robot already in that slot, if there
        /// is one. The lookup uses the indexer, so the equipped id must be one of the robot ids
        /// bound in InitSelectionPlates.
        /// </summary>
        private void OnChangeItemRequested(InternedString slotId)
        {
            panel.Show();

            InternedString equippedRobotId = _model.GetEquippedRobotId(slotId);
            if (!InternedString.IsNullOrEmpty(equippedRobotId))
            {
                autoScroll.ScrollTo(_selectionPlates[equippedRobotId].transform);
            }
        }
        public override void OnClosed()
        {
            // Runs on every close, whichever model was bound; the result of the unload attempt is
            // not checked.
            Env.dlc.dlc.TryUnloadPacks();
        }

        public override string TopPanelTitle
        {
            get { return Strings.GetString("LID_ROBOT_SLOTS_SCREEN_TITLE"); }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.Base; }
        }

        /// <summary>
        /// Can also be run from the component's context menu in the editor. Once a model is bound,
        /// it writes the power text and shows powerBlock only for non-empty text.
        /// </summary>
        [ContextMenu("Refresh")]
        public void Refresh()
        {
            if (_model == null)
            {
                return;
            }

            string powerText = _model.GetPower();
            bool isPowerTextEmpty = string.IsNullOrEmpty(powerText);
            currentPower.nonLocalizedText = powerText;
            powerBlock.SetActive(!isPowerTextEmpty);
        }
    }
}
