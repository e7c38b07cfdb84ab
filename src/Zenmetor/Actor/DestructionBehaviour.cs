using Zenmetor.Destructible;

namespace Zenmetor.Actor
{
	/// <summary>
	/// Reacts to the actor's destruction: Destructed runs each time the DestructibleActor it was
	/// given raises destructedEvent, until Cleanup.
	/// </summary>
	public class DestructionBehaviour : Actor.Behaviour
	{
		DestructibleActor _destructibleActor;

		/// <summary>
		/// Loads what the reaction needs ahead of time, before Init.
		/// </summary>
		public virtual void Preload(Actor actor)
		{
		}

		public override void Init(Actor actor)
		{
			base.Init(actor);
			_destructibleActor = actor as DestructibleActor;
			if (_destructibleActor != null)
				_destructibleActor.destructedEvent += Destructed;
		}

		public override void Cleanup()
		{
			if (_destructibleActor != null)
				_destructibleActor.destructedEvent -= Destructed;
			_destructibleActor = null;
			base.Cleanup();
		}

		protected virtual void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
		}
	}
}
