using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The first-person view of the weapon outside sync PvP: the weapon hangs under the
	/// first-person camera and is shown or hidden there; every transition reports at once.
	/// </summary>
	public class FirstPersonWeaponBehaviour : IFirstPersonWeaponAttached
	{
		public Transform WeaponAttachment
		{
			get { return GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.transform; }
		}

		public void Init()
		{
		}

		public void Cleanup()
		{
		}

		public void PlayShootAnim(ShotAnimationType type)
		{
		}

		public void AppearWeapon(Action onComplete)
		{
			SetWeaponActive(true);
			if (onComplete != null)
				onComplete();
		}

		public void DissapearWeapon(Action onComplete)
		{
			SetWeaponActive(false);
			if (onComplete != null)
				onComplete();
		}

		public void ZoomInstant(bool stateInOut)
		{
		}

		public void ZoomIn(Action onComplete)
		{
			if (onComplete != null)
				onComplete();
		}

		public void ZoomOut(Action onComplete)
		{
			if (onComplete != null)
				onComplete();
		}

		public void IdleWeapon()
		{
		}

		public void Wound()
		{
		}

		public void Update()
		{
		}

		private static void SetWeaponActive(bool active)
		{
			var weapon = GameplayController.PlayerController.Protagonist.weaponBehaviour.weapon as PlayerWeapon;
			if (weapon == null)
				return;
			if (active)
				weapon.Show();
			else
				weapon.Hide();
		}
	}
}
