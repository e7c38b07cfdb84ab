/*
 * A cached menu hub, filed under the Base bottom-board category, whose tap handlers open the robot
 * slot, base upgrade and support drone screens, or play a not-available animation when drones or
 * traps can't be opened. Each activation refreshes the badges, plays the three plates' appear
 * animations, activates the traps plate and applies the tutorial traps lock. It then asks Env's
 * reward events to show any pending alert and rewards. The traps badge is visible only while
 * Env.play reports traps evolving.
 */
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class BaseCategoriesScreen : BaseScreen, IPurchaisingScreen
    {
        public CategoryPlateVisual DronesPlate;
        public CategoryPlateVisual BasePlate;
        public CategoryPlateVisual RobotsPlate;
        public CategoryPlate TrapsPlate;

        public BadgeVisual DroneBadge;
        public UIAnimationAutoPlay DroneNotAvailableAnimation;

        public BadgeVisual TrapsBadge;
        public UIAnimationAutoPlay TrapsNotAvailableAnimation;

        public override string TopPanelTitle
        {
            get { return "LID_BASE_CATEGORIES_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.Base; }
        }

        /// <summary>
        /// BaseScreen returns false here; this screen reports itself as cached.
        /// </summary>
        public override bool IsCached() {
            return true;
        }

        protected override void OnActivate()
        {
            RefreshDroneBadge();
            RefreshTrapsBadge();

            DronesPlate.PlayAppearAnimation();
            BasePlate.PlayAppearAnimation();
            RobotsPlate.PlayAppearAnimation();
            TrapsPlate.OnActivate();

            // TutorialProps.TrapsLocked also gates OnTrapsSelected, so the plate's lock state and
            // the tap response come from the same flag.
            TrapsPlate.SetLocked(TutorialProps.TrapsLocked);

            Env.playhaven.StoreLaunch();

            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();

            RefreshTrapsBadge();
        }

        public void OnRoboManagementSelected() {
            ScreensManager.Instance.SwitchTo<RobotSlotsScreen>((s) => s.Init());
        }

        public void OnBaseSelected() {
            // The upgrades screen is initialised with the descriptor of the currently equipped
            // base.
            ScreensManager.Instance.SwitchTo<UpgradesScreen>((s) => s.Init(Env.play.GetEquippedBaseDescriptor()));
        }

        /// <summary>
        /// Drones open only when the inventory holds at least one support drone; otherwise the tap
        /// plays the not-available animation and the screen stays put.
        /// </summary>
        public void OnDronesSelected() {
            if(Env.play.rules.gameState.Inventory.HasAnySupportDrone()) {
                ScreensManager.Instance.SwitchTo<SupportDroneScreen>((s) => s.Init());
            } else {
                DroneNotAvailableAnimation.Play();
            }
        }

        public void OnTrapsSelected()
        {
            // When traps are unlocked, a tap does nothing here.
            if (TutorialProps.TrapsLocked)
            {
                TrapsNotAvailableAnimation.Play();
            }
        }

        void RefreshDroneBadge() {
        }

        void RefreshTrapsBadge() {
            TrapsBadge.gameObject.SetActive(Env.play.HasTrapsEvolving());
        }
    }
}
