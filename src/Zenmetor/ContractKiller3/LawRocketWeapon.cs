/*
 * Rocket launcher weapon that reads its blast radius from reference data. It affects every actor
 * in the owner's current room within that radius of the rocket, and accepts all actor types. On
 * arrival it damages explosive actors within the radius and broadcasts an explosion message.
 */
using System.Collections.Generic;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
    public class LawRocketWeapon : ThrowableWeapon
    {
        private float _affectedRadius;

        public LawRocketWeapon()
        {
        }

        public void Init(LawRocketWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
        {
            base.Init(weaponRef, unit, sounds);
            _affectedRadius = weaponRef.affected_radius;
        }

        protected override List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
        {
            var pos = throwable.transform.position;
            // Requires the owner to be a Unit that is in a room. The centre is wherever the rocket
            // object is when the call is made.
            return (owner as Unit).roomBehaviour.CurrentRoom.UnitController.GetActorsInRadius(pos, _affectedRadius);
        }

        protected override bool IsAcceptableUnitType(DestructibleActor actor)
        {
            // This accepts every actor type, with no invulnerability check here.
            return true;
        }

        protected override void OnReachDestination(ThrowableObject throwable)
        {
            base.OnReachDestination(throwable);
            // A radius of zero or less skips the damage to explosives, but the explosion message
            // is still sent.
            if (_affectedRadius > 0f)
            {
                var objectsInRadius = Utils.GetObjectsInRadius(_affectedRadius, throwable.transform.position);
                if (objectsInRadius.Length > 0)
                {
                    var explActorsInRadius = GetAffectedExplosive(objectsInRadius);
                    foreach (var explosiveActor in explActorsInRadius)
                    {
                        explosiveActor.destructible.ReceiveDamage(this, _damage, explosiveActor.destructible);
                    }
                }
            }
            GameMessenger.Get<MessageExplosionOccured>().Send();
        }
    }
}
