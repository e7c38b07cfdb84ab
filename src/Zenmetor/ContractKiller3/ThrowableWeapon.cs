/*
 * Base weapon for thrown items, configured from a ThrowableWeaponRef. Prepare, Hide and Throw
 * forward to the owning PlayerUnit's throwingBehaviour and play sounds; the prepare callback
 * creates the throwable from the prefab path and hands it to PreThrow. When that throwable
 * finishes, OnReachDestination damages the actors from GetAffectedActors, sends
 * MessageThrowableReachedDestination and plays the sound from sound_id. Subclasses narrow
 * targeting through IsAcceptableUnitType and choose victims through GetAffectedActors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using DestructibleActor = Zenmetor.Actor.DestructibleActor;

namespace Zenmetor.ContractKiller3
{
    public class ThrowableWeapon : Weapon
    {
        public string Id
        {
            get;
            private set;
        }

        public float Range
        {
            get;
            private set;
        }

        protected string _throwSoundId;
        protected ThrowableWeaponSounds _throwableSounds;
        protected MessageUnitPlatePart _messageUnitPlatePart;

        private string _prefabPath;
        private string _soundId;
        private string _fetchSoundId;
        private float _rangeSqr;

        /// <summary>
        /// Protected: subclasses call it with their own ref type.
        /// </summary>
        protected void Init(ThrowableWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
        {
            owner = unit;
            silenced = weaponRef.silenced;
            Id = weaponRef.id;
            Range = weaponRef.range;
			DamageDescription.RobotShieldDesc robot_shield_desc = null;
			// A negative robot_shield_basic_damage leaves the robot shield description null; 0 or
			// more builds one with no bleed-through, criticality or distortion.
			if(weaponRef.robot_shield_basic_damage >= 0)
			{
				robot_shield_desc = new DamageDescription.RobotShieldDesc();
				robot_shield_desc.damage = weaponRef.robot_shield_basic_damage;
				robot_shield_desc.bleedThrough = 0;
				robot_shield_desc.isCritical = false;
				robot_shield_desc.distortion = 0;
			}
            _damage = new DamageDescription(weaponRef.damage_value, weaponRef.human_multiplier, weaponRef.turrets_multiplier,
                                            weaponRef.explosives_multiplier, weaponRef.damage_value, weaponRef.is_stun, false,
                                            robot_shield_desc);
            // Squared once so IsReachable compares squared distances: range 10 gives 100, and a
            // unit 11 away (121) is out of range.
            _rangeSqr = weaponRef.range * weaponRef.range;
            _messageUnitPlatePart = GameMessenger.Get<MessageUnitPlatePart>();
            _prefabPath = weaponRef.prefab_path;
            _soundId = weaponRef.sound_id;
            _throwSoundId = weaponRef.throw_sound_id;
            _fetchSoundId = weaponRef.fetch_sound_id;
            _throwableSounds = sounds;
        }

        public void Prepare(Action onComplete, bool fromAmmoWeapon)
        {
            // Assumes the owner is a PlayerUnit.
            PlayerUnit playerUnit = owner as PlayerUnit;
            // Passed to throwingBehaviour rather than run here, so the throwable is created only
            // when that callback is invoked.
            Action prepareCallback = delegate
            {
                playerUnit.throwingBehaviour.PreThrow(PrepareThrowableObject());
            };

            // fromAmmoWeapon selects Prepare, otherwise Switch; both get the same callbacks.
            if (fromAmmoWeapon)
            {
                playerUnit.throwingBehaviour.Prepare(onComplete, prepareCallback, this);
            }
            else
            {
                playerUnit.throwingBehaviour.Switch(onComplete, prepareCallback, this);
            }

            // The fetch sound plays immediately in both branches.
            _throwableSounds.Play(_fetchSoundId, transform.position);
        }

        public void Hide(Action onComplete)
        {
            var playerUnit = owner as PlayerUnit;
            playerUnit.throwingBehaviour.Hide(onComplete);
        }

        public bool CanBeAttacked(Unit unit)
        {
            // && short-circuits, so the range and obstacle checks run only for acceptable unit
            // types.
            return IsAcceptableUnitType(unit) && IsReachable(unit);
        }

        protected virtual bool IsAcceptableUnitType(DestructibleActor actor)
        {
            return true;
        }

        protected virtual List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
        {
            // Base returns null, and OnReachDestination loops over the result, so it relies on
            // subclasses returning a list.
            return null;
        }

        public virtual void SendMessageUnitPlatePart(bool visible, Unit unit)
        {
        }

        public virtual ThrowableObject PrepareThrowableObject()
        {
            ThrowableObject throwableObject = CreateThrowable();
            // Subscribed here and unsubscribed in OnReachDestination, so the handler runs once per
            // throwable.
            throwableObject.ReachedDestinationEvent += this.OnReachDestination;
            return throwableObject;
        }

        public virtual void Throw(Vector3 direction, DestructibleActor target, Action onComplete)
        {
            (owner as PlayerUnit).throwingBehaviour.Throw(direction, target, onComplete);
            _throwableSounds.Play(_throwSoundId, transform.position);
        }

        protected virtual void OnReachDestination(ThrowableObject throwable)
        {
            throwable.ReachedDestinationEvent -= OnReachDestination;
            List<DestructibleActor> receivers = GetAffectedActors(throwable);
            foreach (DestructibleActor receiver in receivers)
            {
                // Each receiver takes the weapon's shared damage description against its own
                // destructible.
                receiver.destructible.ReceiveDamage(this, _damage, receiver.destructible);
            }

            GameMessenger.Get<MessageThrowableReachedDestination>().Send(throwable.transform.position, this);
            _throwableSounds.Play(_soundId, throwable.transform.position);
        }

        protected ExplosiveActor[] GetAffectedExplosive(IEnumerable<GameObject> objects)
        {
            // Maps each object to its Hitable, keeps those with a destructible, fetches an
            // ExplosiveActor from that destructible's transform and drops nulls; objects sharing a
            // destructible yield repeats.
            return objects.Select(
                obj => obj.transform.GetComponent<Hitable>()).Where(
                    actor => actor != null && actor.destructible != null).Select(
                actor => actor.destructible.transform.GetComponent<ExplosiveActor>()).Where(
                    actor => actor != null).ToArray();
        }

        private ThrowableObject CreateThrowable()
        {
            return ThrowableObject.Create(_prefabPath);
        }

        private bool IsReachable(Unit unit)
        {
            Unit playerUnit = owner as Unit;
            Vector3 toUnit = playerUnit.transform.position - unit.transform.position;
            // The cheap squared-distance test runs before the camera obstacle check.
            if (toUnit.sqrMagnitude > _rangeSqr)
            {
                return false;
            }
            if (GameplayController.PlayerController.PlayerCameraController.IsBehindObstacle(unit))
            {
                return false;
            }
            return true;
        }
    }
}
