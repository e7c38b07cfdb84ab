/*
 * Throwing-knife weapon. Throw passes the throw to the owning player unit's throwing behaviour and
 * gets back a throw point. It then rebuilds the damage as knife damage that carries that point and
 * a fixed strength, and plays the throw sound. Only the knife object's own target is affected. It
 * counts only if it is a human AI unit that is not a boss, is marked vulnerable to knives and is
 * not invulnerable.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class KnifeWeapon : ThrowableWeapon
    {
        private const float THROWING_STRENGTH = 1.0f;

        public KnifeWeapon()
        {
        }

        public void Init(KnifeWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
        {
            base.Init(weaponRef, unit, sounds);
        }

        public override void Throw(UnityEngine.Vector3 direction, DestructibleActor target, Action onComplete)
        {
            // The owner must be a PlayerUnit; for any other owner the cast gives null and this
            // line throws.
            UnityEngine.Vector3 throwPoint = (owner as PlayerUnit).throwingBehaviour.Throw(direction, target, onComplete);
            // The robot shield description is not a constructor argument, so it is saved here and
            // copied onto the new description.
            var robotShieldDesc = _damage.robot_shield_desc;
            _damage = new Zenmetor.Destructible.KnifeDamageDescription(_damage.damage, _damage.human_multiplier, _damage.turrets_multiplier
                                                                , _damage.explosives_multiplier, _damage.stun
                                                                , THROWING_STRENGTH, throwPoint);
            _damage.robot_shield_desc = robotShieldDesc;

            _throwableSounds.Play(_throwSoundId, transform.position);
        }

        protected override List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
        {
            var affectedActors = new List<DestructibleActor>();
            var knifeObj = throwable as KnifeThrowableObject;
            // A throwable that is not a knife object affects no actors and yields an empty list.
            if (knifeObj == null)
            {
                return affectedActors;
            }

            if (knifeObj.Target != null)
            {
                affectedActors.Add(knifeObj.Target);
            }

            return affectedActors;
        }

        protected override bool IsAcceptableUnitType(DestructibleActor actor)
        {
            return (actor is BaseAIUnit) && (actor as BaseAIUnit).IsHuman 
                && (actor as BaseAIUnit).settings.knife_vulnerability && !(actor as BaseAIUnit).IsBoss  && (!actor.destructible.IsInvulnerable());
        }

        public override void SendMessageUnitPlatePart(bool visible, Unit unit)
        {
            _messageUnitPlatePart.Send(HUD.UnitPlate.PlateType.Knife, visible, unit);
        }
    }
}
