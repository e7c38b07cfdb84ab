/*
 * Hides whichever weapon the player is holding, preferring the consumable one, and reports ready
 * once the hide callback fires. IsStateReadyToSwitch returns the flag that OnHideComplete sets.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateHideWeapon : PlayerState
	{
		private bool _hideComplete = false;

        public PlayerStateHideWeapon(){}

		public override bool IsStateReadyToSwitch()
		{
			return _hideComplete;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter( prevState);
			_hideComplete = false;
			StartHideSequence();
		}

		private void StartHideSequence()
		{
            // When the consumable controller is missing, or neither controller has a current
            // weapon, no hide starts. The callback never runs in that case, so the flag stays
            // false.
            if (GetPlayerController() != null && GetPlayerController().ConsumableWeaponController != null)
            {
                if (GetPlayerController().ConsumableWeaponController.GetCurrentWeapon() != null)
                {
                    GetPlayerController().ConsumableWeaponController.HideCurrent( OnHideComplete);
                }
                else if (GetPlayerController().WeaponController.CurrentWeapon != null) 
                {
                    // Only reached when no consumable weapon is current. The regular weapon is
                    // then hidden with the same callback.
                    GetPlayerController().WeaponController.HideCurrent( OnHideComplete);
                }
            }
        }

        private void OnHideComplete()
		{
			_hideComplete = true;
		}
	}
}
