/*
 * Guides the player through equipping a robot on the RobotSlotsScreen in two taps. Once that
 * screen is current, OnScreenOpened disables colliders except the equip button of the first
 * unlocked slot and listens for changeItemRequested. OnSlotSelected then moves the highlight to
 * the first available robot's equip button and switches to listening for slotUpdated. OnSlotTaken
 * checks that the highlighted slot now holds a robot, saves RobotEquipped with the robot and slot
 * ids, and sets the flag that IsComplete waits for.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    // Step 7: Robot screen. Player will be instructed to assign the first available robot to the first unlocked slot.
    public class MDUTStep070_EquipRobot : MDUTutorialStep_WaitForScreen<RobotSlotsScreen>
    {
        /// <summary>
        /// Slot chosen in OnScreenOpened; OnSlotTaken ignores updates for any other slot id.
        /// </summary>
        InternedString _slotId = InternedString.Null;
        RobotSlotsScreen.IModel _slotsModel;
        
        /// <summary>
        /// Set only in OnSlotTaken, so the step stays incomplete while the screen is open until a
        /// robot is actually equipped in _slotId.
        /// </summary>
        bool _robotEquipped;
        UIWidget _firstButton;
        UIWidget _secondButton;

        public MDUTStep070_EquipRobot(MDUTutorialState requiredState) : base(requiredState)
        {}
        
        protected override bool IsComplete()
        {
            return base.IsComplete() && _robotEquipped;
        }

        protected override void OnFinish()
        {
            base.OnFinish();

            hud.Arrow.Hide();
            hud.Message.Hide();
              
            EnableAll();
        }

        protected override void OnScreenOpened()
        {
            base.OnScreenOpened();

            DisableAll();

            _slotsModel = _screen.CurrentModel;
            _slotsModel.changeItemRequested += OnSlotSelected;

            // First id, in GetSlotsIds order, for which IsLocked is false; for example slots A
            // (locked), B, C gives B.
            _slotId = _slotsModel.GetSlotsIds().FirstOrDefault((s) => {return !_slotsModel.IsLocked(s); });

            RobotSlotPlate firstSlotPlate = _screen.GetPlateOfSlot(_slotId);
            GameObject slotButton = firstSlotPlate.equipButton.gameObject;
            // Passing false leaves out inactive children, so only colliders under active objects
            // are re-enabled after DisableAll.
            foreach (var collider in slotButton.GetComponentsInChildren<Collider>(false))
            {
                collider.enabled = true;
            }

            _firstButton = slotButton.GetComponent<UIWidget>();
            UIAnimationPresets.StartTutorialBlinking(_firstButton);
            
            _screen.TutorialHUD.Arrow.PointAt(_firstButton, UIWidget.Pivot.TopLeft);
            _screen.TutorialHUD.Message.ShowLocalized("LID_MDUT_DIRECT_ASSIGN_MECH");
        }

        void OnSlotSelected(InternedString selectedSlotId)
        {
            UIAnimationPresets.StopTutorialBlinking(_firstButton);
            
            _slotsModel.changeItemRequested -= OnSlotSelected;
            _slotsModel.slotUpdated += OnSlotTaken;
            
            // While on tutorial, skip the command that runs when equipping a robot
            _slotsModel.SkipCommandWhileEquippingRobot = true;
            
            // Restore the saved snapshot before taking a new one. Calling DisableAll alone would
            // overwrite the saved state with this already restricted one, and OnFinish's EnableAll
            // could then not bring the original colliders back.
            EnableAll();
            DisableAll();
            
            var availableRobotIds = _slotsModel.GetAvailableRobotsIds();
            // With no available robots, the plate lookup receives InternedString.Null.
            var firstAvailableRobotId = availableRobotIds.Any() ? availableRobotIds.First() : InternedString.Null;
            var firstAvailableRobotSelectionPlate = _screen.GetRobotSelectionPlate(firstAvailableRobotId);
            
            GameObject robotButton = firstAvailableRobotSelectionPlate.equipButton.gameObject;            
            _secondButton = robotButton.GetComponent<UIWidget>();
            foreach (var collider in robotButton.GetComponentsInChildren<Collider>(false))
            {
                collider.enabled = true;
            }
            
            hud.Arrow.PointAt(_secondButton, UIWidget.Pivot.TopLeft);
        }

        void OnSlotTaken(InternedString takenSlotId)
        {
            // slotUpdated reports every slot, so only the highlighted slot with an equipped robot
            // id finishes the step.
            if (takenSlotId != _slotId) return;
            InternedString takenRobot = _slotsModel.GetEquippedRobotId(takenSlotId);
            if (InternedString.IsNullOrEmpty(takenRobot)) return;
            
            hud.Message.Hide();
            UIAnimationPresets.StopTutorialBlinking(_secondButton);
            
            _slotsModel.slotUpdated -= OnSlotTaken;

            // Reset here because the flag is set to true only while the tutorial equip is in
            // progress.
            _slotsModel.SkipCommandWhileEquippingRobot = false;
            
            // Saves the robot and its slot with the state, which lets later steps whose required
            // state is RobotEquipped resume after a restart.
            Env.play.SetMDUTutorialState(MDUTutorialState.RobotEquipped, (string)takenRobot, (string)takenSlotId);
            
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_EQUIP );
            
            _robotEquipped = true;
        }
    }
}
