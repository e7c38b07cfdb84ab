using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.Actor
{
	/// <summary>
	/// An actor with a Destructible body. When the body's hit points run out it calls
	/// ReadyToDestruct; by default the actor is destructed at once, and subclasses may wait (units
	/// let the objective decide first) before calling Destruct, which raises destructedEvent.
	/// </summary>
	public class DestructibleActor : Actor, IDestructible
	{
		public delegate void DestructedEventDelegate(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable);

		public event DestructedEventDelegate destructedEvent;

		[SerializeField]
		private Destructible.Destructible _destructible;

		public Destructible.Destructible destructible { get { return _destructible; } }

		public virtual Vector3 aimPoint
		{
			get { return transform.position; }
		}

		protected override void Awake()
		{
			base.Awake();
			if (_destructible == null)
				_destructible = GetComponentInChildren<Destructible.Destructible>();
		}

		public virtual void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Destruct(weapon, damage, hitable);
		}

		public virtual void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (destructedEvent != null)
				destructedEvent(this, weapon, damage, hitable);
		}
	}
}
