/*
 * Base for rules that decide which actors get a given plate type. The owner supplies the Tag and
 * Untag callbacks. A strategy records in _targets only the actors whose Tag call returned true.
 * Subclasses call TagAndAdd and the untag helpers from game events. The final-sequence and
 * clear-after-cutscene calls untag every held actor, empty the set, and switch tagging off or back
 * on.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	public abstract class TaggingStrategy
	{
		/// <summary>
		/// Must be assigned before any tagging call; returns whether the owner accepted the tag.
		/// </summary>
		public Func<DestructibleActor, TaggingStrategy, bool> Tag;
		public Action<DestructibleActor, TaggingStrategy> Untag;

		private readonly HUD.UnitPlate.PlateType _plateType;
		private bool _enabled;
		private int _priority;

		protected HashSet<DestructibleActor> _targets = new HashSet<DestructibleActor>();

		public int priority { get { return _priority; } }
		public HUD.UnitPlate.PlateType plateType { get { return _plateType; } }

		public TaggingStrategy(HUD.UnitPlate.PlateType plateType, int priority)
		{
			_priority = priority;
			_plateType = plateType;
			_enabled = true;
		}

		public virtual void Start()
		{
			
		}

		public virtual void Update()
		{

		}

		public virtual void Finish()
		{ 
		
		}

		public abstract void OnShooted(Unit unit);
		public abstract void OnAimingTo(DestructibleActor actor);
		public abstract void OnHealthChanged(DestructibleActor actor);

		public bool IsTagged(DestructibleActor actor)
		{
			return _targets.Contains(actor);
		}

		public virtual void OnDied(DestructibleActor actor)
		{
			UntagAndRemove(actor);
		}

		public void OnHUDReset()
		{
			// Clear drops the targets without calling Untag, so no hide messages are sent.
			Clear();
		}

		public void OnFinalSequence()
		{
			UntagAll();
			Clear();
			_enabled = false;
		}

		public void OnClearAfterCutscene()
		{
			UntagAll();
			Clear();
			_enabled = true;
		}

		public abstract bool ShouldBeTargetted(DestructibleActor actor);

		protected virtual void TagAndAdd(DestructibleActor actor)
		{
			if (!_enabled)
			{
				return;
			}

			if (!ShouldBeTargetted(actor))
            {
                return;
            }

			// Contains is checked first, so an actor already held is not tagged twice.
			if (_targets.Contains(actor) == false && Tag(actor, this) == true)
			{
				_targets.Add(actor);
			}
		}

		/// <summary>
		/// Untags only actors this strategy currently holds in _targets, whether or not they
		/// still qualify.
		/// </summary>
		protected void UntagAndRemove(DestructibleActor actor)
		{
			if (!_targets.Contains(actor))
            {
                return;
            }
			Untag(actor, this);
			_targets.Remove(actor);
		}

		protected void UntagAndRemoveIfNeeded(DestructibleActor actor)
		{
			if (ShouldBeTargetted(actor))
			{
				return;
			}

			// Untag is called even for an actor not in _targets, as long as it no longer
			// qualifies.
			Untag(actor, this);
			_targets.Remove(actor);
		}

		protected void UntagAll()
		{
			foreach (var target in _targets)
			{
				Untag(target, this);
			}
		}

		protected void Clear()
		{
			_targets.Clear();
			// TrimExcess also shrinks the set's capacity after clearing.
			_targets.TrimExcess();
		}
	}
}
