/*
 * Replays the crosshair hit animation whenever a unit-damaged message reports damage from a weapon
 * owned by the player unit. The subscription lasts from Start to OnDestroy, and each enable stops
 * any animation still running.
 */
using Zenmetor.Destructible;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HitBlinkCrosshair : MonoBehaviour, Message.ISubscriber, MessageUnitDamaged.ISubscriber
    {
        public Zenmetor.UIAnimation.UIAnimation HitAnimation;

        private void Start()
        {
            GameMessenger.Get<MessageUnitDamaged>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageUnitDamaged>().Unsubscribe(this);
        }

        private void OnEnable()
        {
            HitAnimation.Stop();
        }

        public void OnUnitDamaged(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // Damage with no weapon, or from a weapon owned by any other unit, leaves the
            // crosshair alone.
            if (weapon != null && weapon.owner is PlayerUnit)
            {
                HitAnimation.ForcePlay();
            }
        }
    }
}
