/*
 * Sets up a grenade weapon from reference data and resolves where its blast lands. Init parses the
 * type string into an enum, which chooses the HUD plate kind. Affected actors are those in the
 * owner's current room within the blast radius. On arrival, explosive actors within that radius
 * take the weapon's damage, and an explosion message is broadcast.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
    public class GrenadeWeapon : ThrowableWeapon
    {
        private float _affectedRadius;
        /// <summary>
        /// Stays Frag until Init parses the reference type.
        /// </summary>
        private Type _type = Type.Frag;
        UnitPlate.PlateType _plateType;

        public enum Type { Frag, EMP, Sticky };

        public GrenadeWeapon()
        {
        }

        public virtual void Init(GrenadeWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
        {
            base.Init(weaponRef, unit, sounds);
            _affectedRadius = weaponRef.affected_radius;
            // Enum.Parse is case-sensitive here and throws unless the string exactly names Frag,
            // EMP or Sticky.
            _type = (Type)Enum.Parse(typeof(Type), weaponRef.type);
            switch(_type)
            {
            case Type.Frag:
                _plateType = UnitPlate.PlateType.FragGenade;
                break;
            case Type.EMP:
                _plateType = UnitPlate.PlateType.EMPGrenade;
                break;
            case Type.Sticky:
                _plateType = UnitPlate.PlateType.StickyGrenade;
                break;
            }
        }

        /// <summary>
        /// Requires the owner to be a Unit that is in a room. Distance is measured from where the
        /// throwable object is at the time of the call.
        /// </summary>
        protected override List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
        {
            var pos = throwable.transform.position;
            return (owner as Unit).roomBehaviour.CurrentRoom.UnitController.GetActorsInRadius(pos, _affectedRadius);
        }

        protected override bool IsAcceptableUnitType(DestructibleActor actor)
        {
            // The same test applies to every grenade type. It accepts only Units that accept
            // sticky grenades and are not invulnerable.
            return (actor is Unit) && (actor as Unit).IsAcceptingStickyGrenade && (!actor.destructible.IsInvulnerable());
        }

        public override void SendMessageUnitPlatePart(bool visible, Unit unit)
        {
            _messageUnitPlatePart.Send(_plateType, visible, unit);
        }

        protected override void OnReachDestination(ThrowableObject throwable)
        {
            base.OnReachDestination(throwable);
            // A radius of zero or less skips the damage to nearby explosives, but the explosion
            // message is still sent.
            if (_affectedRadius > 0f)
            {
                var objectsInRadius = Utils.GetObjectsInRadius(_affectedRadius, throwable.transform.position);
                if (objectsInRadius.Length > 0)
                {
                    var explActorsInRadius = GetAffectedExplosive(objectsInRadius);
                    foreach (var explosiveActor in explActorsInRadius)
                    {
                        // Each explosive takes the full _damage, whatever its distance from the
                        // blast.
                        explosiveActor.destructible.ReceiveDamage(this, _damage, explosiveActor.destructible);
                    }
                }
            }
            GameMessenger.Get<MessageExplosionOccured>().Send();
        }
    }
}
