/*
 * Puts away the current consumable weapon and brings back the regular one. Entering asks the
 * consumable controller to hide it with OnHideComplete as the callback. The callback pins the
 * protagonist to its current node, reactivates the current weapon's object and changes back to
 * that weapon. OnUpdate also checks about once a second whether the throwing behaviour is idle,
 * and marks the state ready when it is.
 */
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateHideThrowable : PlayerState
    {
        private bool _hideComplete = false;
        /// <summary>
        /// Limits the idle check in OnUpdate to about once a second.
        /// </summary>
        private DoRarely _timer = new DoRarely();

        public PlayerStateHideThrowable(){}

        public override bool IsStateReadyToSwitch()
        {
            return _hideComplete;
        }
        
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter( prevState);

            _hideComplete = false;
            // Without a controller or consumable controller, no hide starts and only the idle
            // check in OnUpdate can make the state ready.
            if (GetPlayerController() != null && GetPlayerController().ConsumableWeaponController != null)
            {
                GetPlayerController().ConsumableWeaponController.HideCurrent(OnHideComplete);
            }
        }
        
        protected override void OnUpdate()
        {
            base.OnUpdate();
            // This marks the state ready without running the restore steps in OnHideComplete.
            if (_timer.DoEvery(1f)
                && GetPlayerController().Protagonist != null
                && GetPlayerController().Protagonist.throwingBehaviour.IsInIdleNow())
            {
                _hideComplete = true;
            }
        }

        private void OnHideComplete()
        {
            _hideComplete = true;

            // The current node is cast to PlayerNode so its position and forward rotation can pin
            // the protagonist.
            PlayerNode currentNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
            GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(currentNode.transform.position, currentNode.NodeForwardRotation);
            GetPlayerController().WeaponController.CurrentWeapon.gameObject.SetActive(true);
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ChangeToWeapon();
        }
    }
}
