/*
 * Holds a character's current look orientation and a pivot orientation, both set to the actor's
 * rotation on Init, and counts the callers that want looking. If the actor has a weapon behaviour,
 * Init subscribes to weapon changes and reports the weapon already held. Cleanup unsubscribes and
 * resets the count. Subclasses decide isAimed and react to weapon swaps by overriding
 * WeaponChanged.
 */
using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Where the character looks and aims: an orientation, and a pivot one that the looking turns
	/// about. Looking is required by those who need it (counted); the aim follows the weapon in the
	/// character's hands.
	/// </summary>
	public abstract class CharacterAimingBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour, ILookingBehaviour
	{
		/// <summary>
		/// Protected so subclasses can write it directly, bypassing the virtual setter.
		/// </summary>
		protected Quaternion _lookOrientation = Quaternion.identity;
		private Quaternion _lookOrientationPivot = Quaternion.identity;
		/// <summary>
		/// Each RequireLooking needs a matching UnrequireLooking; looking stays required while the
		/// count is above zero.
		/// </summary>
		private int _lookingRequests;
		private IWeaponBehaviour _weaponBehaviour;

		public abstract bool isAimed { get; }

		public bool isLookingRequired { get { return _lookingRequests > 0; } }

		public virtual Vector3 lookDirection
		{
			get { return _lookOrientation * Vector3.forward; }
		}

		public virtual Quaternion lookOrientation
		{
			get { return _lookOrientation; }
			set { _lookOrientation = value; }
		}

		public virtual Vector3 lookDirectionPivot
		{
			get { return _lookOrientationPivot * Vector3.forward; }
		}

		public virtual Quaternion lookOrientationPivot
		{
			get { return _lookOrientationPivot; }
			set { _lookOrientationPivot = value; }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			_lookOrientation = actor.transform.rotation;
			_lookOrientationPivot = actor.transform.rotation;
			var weaponActor = actor as IActorWeapon;
			// Actors without a weapon behaviour leave it null, and each use checks for that.
			_weaponBehaviour = weaponActor != null ? weaponActor.weaponBehaviour : null;
			if (_weaponBehaviour != null)
			{
				_weaponBehaviour.weaponChangedEvent += WeaponChanged;
				if (_weaponBehaviour.weapon != null)
					WeaponChanged(_weaponBehaviour.weapon, null);
			}
		}

		public override void Cleanup()
		{
			if (_weaponBehaviour != null)
				_weaponBehaviour.weaponChangedEvent -= WeaponChanged;
			_weaponBehaviour = null;
			// Reset so requests from a previous activation don't carry over.
			_lookingRequests = 0;
			base.Cleanup();
		}

		public void RequireLooking()
		{
			++_lookingRequests;
		}

		public void UnrequireLooking()
		{
			// Extra calls stop at zero: two requires and three unrequires leave 0, not -1.
			if (_lookingRequests > 0)
				--_lookingRequests;
		}

		protected virtual void WeaponChanged(IWeapon newWeapon, IWeapon oldWeapon)
		{
		}
	}
}
