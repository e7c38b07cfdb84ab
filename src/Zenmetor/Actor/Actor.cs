using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Actor
{
	/// <summary>
	/// A scene object made of behaviours: plain objects that are given the actor in Init and let go
	/// in Cleanup. Updatable behaviours are updated by the actor each frame while it is active.
	/// </summary>
	public class Actor : MonoBehaviour
	{
		public class Behaviour
		{
			public Actor actor { get; private set; }

			public virtual void Init(Actor actor)
			{
				this.actor = actor;
			}

			public virtual void Cleanup()
			{
				actor = null;
			}

			public virtual void OnUnitActivate()
			{
			}

			public virtual void OnUnitDeactivate()
			{
			}
		}

		public abstract class UpdatableBehaviour : Behaviour
		{
			public override void Init(Actor actor)
			{
				base.Init(actor);
				actor._updatables.Add(this);
			}

			public override void Cleanup()
			{
				if (actor != null)
					actor._updatables.Remove(this);
				base.Cleanup();
			}

			public virtual void Update()
			{
			}

			public virtual void LateUpdate()
			{
			}

			/// <summary>
			/// Puts the behaviour (back) among those the actor updates; it is there once at most.
			/// </summary>
			protected void AddToUpdateQue()
			{
				if (actor != null && !actor._updatables.Contains(this))
					actor._updatables.Add(this);
			}

			protected void RemoveFromUpdateQue()
			{
				if (actor != null)
					actor._updatables.Remove(this);
			}
		}

		public Team team;

		public bool isActive { get; private set; }

		readonly List<UpdatableBehaviour> _updatables = new List<UpdatableBehaviour>();

		protected virtual void Awake()
		{
		}

		public virtual void Activate()
		{
			isActive = true;
		}

		public virtual void Deactivate()
		{
			isActive = false;
		}

		/// <summary>
		/// Runs over a copy, so a behaviour may clean itself up during its own update.
		/// </summary>
		protected virtual void Update()
		{
			if (_updatables.Count == 0)
				return;
			foreach (var behaviour in _updatables.ToArray())
			{
				if (behaviour.actor == this)
					behaviour.Update();
			}
		}

		/// <summary>
		/// For an actor whose behaviours must also run after the frame's updates: called from its
		/// own LateUpdate.
		/// </summary>
		protected void LateUpdateQue()
		{
			foreach (var behaviour in _updatables.ToArray())
			{
				if (behaviour.actor == this)
					behaviour.LateUpdate();
			}
		}
	}
}
