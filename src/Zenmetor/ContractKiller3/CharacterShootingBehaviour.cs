using System;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Fires the character's weapon while the trigger is held: a shot every shotInterval seconds
	/// along where the character looks, as long as the weapon can shoot. A reload takes the weapon's
	/// reloadTime, then fills the clip and is told through reloadedEvent.
	/// </summary>
	public class CharacterShootingBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour, IShootingBehaviour
	{
		public event Action<bool, Zenmetor.Actor.Actor> shootingStateChangedEvent;
		public event Action reloadedEvent;

		public bool isReloading { get; private set; }

		public bool isShooting
		{
			get { return _isShooting; }
			set
			{
				if (_isShooting == value)
					return;
				_isShooting = value;
				if (shootingStateChangedEvent != null)
					shootingStateChangedEvent(value, actor);
			}
		}

		/// <summary>
		/// The weapon can fire now: loaded, not reloading, and its interval since the last shot
		/// has passed.
		/// </summary>
		public bool isReadyToShot
		{
			get
			{
				var weapon = Weapon;
				return weapon != null && !isReloading && weapon.CheckShotAbility() && Time.time - _lastShotTime >= weapon.shotInterval;
			}
		}

		private bool _isShooting;
		private float _lastShotTime = float.NegativeInfinity;
		private float _reloadEndTime;

		protected IAmmoWeapon Weapon
		{
			get
			{
				var weaponActor = actor as IActorWeapon;
				return weaponActor != null && weaponActor.weaponBehaviour != null ? weaponActor.weaponBehaviour.weapon as IAmmoWeapon : null;
			}
		}

		public override void Cleanup()
		{
			_isShooting = false;
			isReloading = false;
			shootingStateChangedEvent = null;
			reloadedEvent = null;
			base.Cleanup();
		}

		public void StartReloading()
		{
			var weapon = Weapon;
			if (weapon == null || isReloading)
				return;
			isReloading = true;
			_reloadEndTime = Time.time + weapon.reloadTime;
			weapon.StartReloading();
		}

		public void AbortReloading()
		{
			if (!isReloading)
				return;
			isReloading = false;
			var weapon = Weapon;
			if (weapon != null)
				weapon.AbortReloading();
		}

		public override void Update()
		{
			if (isReloading)
			{
				if (Time.time >= _reloadEndTime)
				{
					isReloading = false;
					var reloaded = Weapon;
					if (reloaded != null)
						reloaded.FinishReloading();
					if (reloadedEvent != null)
						reloadedEvent();
				}
				return;
			}

			if (_isShooting && isReadyToShot)
			{
				_lastShotTime = Time.time;
				Weapon.MakeShot(AimDirection(), 1f);
			}
		}

		protected virtual Vector3 AimDirection()
		{
			var looking = actor as IActorLooking;
			return looking != null && looking.lookingBehaviour != null ? looking.lookingBehaviour.lookDirection : actor.transform.forward;
		}
	}
}
