/*
 * Queues a HUD text line when a support drone weapon fires, using the pooled, queued message
 * display inherited from HUDInfo. Awake subscribes to the drone-shooting message and OnDestroy
 * drops every subscription of this object.
 */
using Zenmetor.ContractKiller3.SupportDrone;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HUDDroneActionsInfo : HUDInfo<HUDKillInfoMessage>,
        MessageSupportDroneWeaponShooting.ISubscriber
    {
        #region MessageSupportDroneWeaponShooting.ISubscriber

        /// <summary>
        /// The checks run in order and stop at the first match. A weapon of none of the four types
        /// adds no message.
        /// </summary>
        public void OnSupportDroneWeaponShooting(Destructible.IWeapon weapon)
        {
            if (weapon is SupportDroneWeapon_Minigun_Player)
            {
                AddMessage(Localization.Strings.GetString("LID_SUPPORT_DRONE_MINIGUN_SHOOTING"));
            }
            else if (weapon is SupportDroneWeapon_RocketLauncher_Player)
            {
                AddMessage(Localization.Strings.GetString("LID_SUPPORT_DRONE_ROCKETLAUNCHER_SHOOTING"));
            }
            else if (weapon is SupportDroneWeapon_Healgun)
            {
                AddMessage(Localization.Strings.GetString("LID_SUPPORT_DRONE_HEALGUN_SHOOTING"));
            }
            else if (weapon is SupportDroneWeapon_Shieldgun)
            {
                AddMessage(Localization.Strings.GetString("LID_SUPPORT_DRONE_SHIELD_SHOOTING"));
            }
        }

        #endregion

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            GameMessenger.Get<MessageSupportDroneWeaponShooting>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion
    }
}
