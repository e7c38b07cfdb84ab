using System;
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The weapon in the player's hands, held by the third-person model or by the first-person
	/// view. A change tells its swap moment (when the outgoing weapon can go onto the back) before
	/// the change itself; a throwable or the bomb is held in place of the weapon.
	/// </summary>
	public class PlayerWeaponBehaviour : CharacterWeaponBehaviour
	{
		private const string WEAPON_HOLDER_NAME = "weaponHandPos";

		public event Action<IWeapon, IWeapon> weaponChangeMomentEvent;

		public IFirstPersonBehaviour firstPersonBehaviour { get; private set; }

		private Transform _thirdPersonMount;
		private bool _inFirstPerson;

		public override void Init(Actor.Actor actor)
		{
			base.Init(actor);
			// Subscribed before any listener, so the swap moment is told before the change.
			weaponChangedEvent += OnWeaponChanged;
			_thirdPersonMount = Utils.FindChildTransform(actor.transform, WEAPON_HOLDER_NAME);
			if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsSyncPVP && HandsWithWeaponBehaviour.USE_COMBINED_WEAPON_AND_HANDS_IN_SYNC_PVP)
				firstPersonBehaviour = new HandsWithWeaponBehaviour();
			else
				firstPersonBehaviour = new FirstPersonWeaponBehaviour();
			firstPersonBehaviour.Init();
		}

		public override void Cleanup()
		{
			if (firstPersonBehaviour != null)
				firstPersonBehaviour.Cleanup();
			firstPersonBehaviour = null;
			weaponChangeMomentEvent = null;
			base.Cleanup();
		}

		public void ReattachWeaponToThirdPerson()
		{
			_inFirstPerson = false;
			Attach(_thirdPersonMount);
		}

		public void ReattachWeaponToFirstPerson()
		{
			_inFirstPerson = true;
			var attached = firstPersonBehaviour as IFirstPersonWeaponAttached;
			if (attached != null)
				Attach(attached.WeaponAttachment);
		}

		/// <summary>
		/// A throwable or the bomb goes into the hands: the weapon is hidden until ChangeToWeapon.
		/// </summary>
		public void ChangeToConsumable()
		{
			var playerWeapon = weapon as PlayerWeapon;
			if (playerWeapon != null)
				playerWeapon.Hide();
		}

		public void ChangeToWeapon()
		{
			FinishAppearingWeaponAnimation();
		}

		/// <summary>
		/// The weapon that is current now goes straight into the hands of the current view.
		/// </summary>
		public void InstantChangeWeapon()
		{
			AttachToCurrentView();
			FinishAppearingWeaponAnimation();
		}

		/// <summary>
		/// Nothing is left half-done: the weapon stays where the last attach put it.
		/// </summary>
		public void AbortWeaponChange()
		{
		}

		public void FinishAppearingWeaponAnimation()
		{
			var playerWeapon = weapon as PlayerWeapon;
			if (playerWeapon != null)
				playerWeapon.Show();
		}

		private void OnWeaponChanged(IWeapon toWeapon, IWeapon fromWeapon)
		{
			if (weaponChangeMomentEvent != null)
				weaponChangeMomentEvent(toWeapon, fromWeapon);
			AttachToCurrentView();
		}

		private void AttachToCurrentView()
		{
			if (_inFirstPerson)
				ReattachWeaponToFirstPerson();
			else
				ReattachWeaponToThirdPerson();
		}

		private void Attach(Transform mount)
		{
			var component = weapon as Component;
			if (component == null || mount == null)
				return;
			component.transform.parent = mount;
			component.transform.localPosition = Vector3.zero;
			component.transform.localRotation = Quaternion.identity;
			component.transform.localScale = Vector3.one;
		}
	}
}
