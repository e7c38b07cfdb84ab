using System;
using Zenmetor.Destructible;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// The weapon in the character's hands; a change is told with the new weapon first and the
	/// one put away second.
	/// </summary>
	public class CharacterWeaponBehaviour : Actor.Actor.Behaviour, Actor.IWeaponBehaviour
	{
		public event Action<IWeapon, IWeapon> weaponChangedEvent;

		private IWeapon _weapon;

		public IWeapon weapon
		{
			get { return _weapon; }
			set
			{
				if (ReferenceEquals(_weapon, value))
					return;
				var old = _weapon;
				_weapon = value;
				if (_weapon != null && actor != null)
					_weapon.owner = actor;
				if (weaponChangedEvent != null)
					weaponChangedEvent(_weapon, old);
			}
		}

		public override void Cleanup()
		{
			weaponChangedEvent = null;
			base.Cleanup();
		}
	}
}
