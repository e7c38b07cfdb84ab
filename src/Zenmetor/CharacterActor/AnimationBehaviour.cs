using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// Drives a character's Animator: the action asked of its base layer, its speed (pushed and
	/// popped by whoever slows or stops it), the tags of the base layer's states (told as the
	/// layer leaves one and enters the next) and watches on parameters that the clips raise.
	/// </summary>
	public class AnimationBehaviour : Actor.Actor.UpdatableBehaviour
	{
		public enum BaseLayer
		{
			Default = 0,
			ChangedWeapon = 1,
		}

		private const int BASE_LAYER_INDEX = 0;
		private static readonly int BASE_LAYER_ACTION_PARAM = Animator.StringToHash("BaseLayerAction");

		public event Action<int> baseLayerTransitionTagEventStart;
		public event Action<int> baseLayerTransitionTagEventEnd;

		public Animator animator { get; private set; }

		public Transform spineTransform { get; private set; }

		public int BaseLayerAction
		{
			get { return _baseLayerAction; }
			set
			{
				_baseLayerAction = value;
				if (animator != null)
					animator.SetInteger(BASE_LAYER_ACTION_PARAM, value);
			}
		}

		private class Watch
		{
			public Action callback;
			public bool onLow;
			public bool wasHigh;
		}

		private int _baseLayerAction;
		private int _baseLayerTag;
		private readonly Stack<float> _speeds = new Stack<float>();
		private readonly Dictionary<int, Watch> _watches = new Dictionary<int, Watch>();

		/// <summary>
		/// The character's Animator and spine are known from the unit's Awake on: its loader slows
		/// the Animator and mounts weapons on the spine before the unit is activated.
		/// </summary>
		public AnimationBehaviour(Component actor)
		{
			animator = actor.GetComponentInChildren<Animator>();
			foreach (var child in actor.GetComponentsInChildren<Transform>(true))
			{
				if (child.name.IndexOf("Spine", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					spineTransform = child;
					break;
				}
			}
			if (spineTransform == null)
				spineTransform = actor.transform;
		}

		public override void Init(Actor.Actor actor)
		{
			base.Init(actor);
			_baseLayerTag = animator != null ? animator.GetCurrentAnimatorStateInfo(BASE_LAYER_INDEX).tagHash : 0;
		}

		public override void Cleanup()
		{
			_watches.Clear();
			_speeds.Clear();
			baseLayerTransitionTagEventStart = null;
			baseLayerTransitionTagEventEnd = null;
			base.Cleanup();
		}

		/// <summary>
		/// The callback runs each time the parameter rises.
		/// </summary>
		public void AddParameterWatch(int parameterId, Action callback)
		{
			_watches[parameterId] = new Watch { callback = callback, wasHigh = IsHigh(parameterId) };
		}

		/// <summary>
		/// The callback runs each time the parameter falls.
		/// </summary>
		public void AddLowLevelParameterWatch(int parameterId, Action callback)
		{
			_watches[parameterId] = new Watch { callback = callback, onLow = true, wasHigh = IsHigh(parameterId) };
		}

		public void StopParameterWatch(int parameterId)
		{
			_watches.Remove(parameterId);
		}

		public void PushAnimatorSpeed(float speed)
		{
			if (animator == null)
				return;
			_speeds.Push(animator.speed);
			animator.speed = speed;
		}

		public void PopAnimatorSpeed()
		{
			if (animator != null && _speeds.Count > 0)
				animator.speed = _speeds.Pop();
		}

		public void ResetAnimatorSpeed()
		{
			while (_speeds.Count > 1)
				_speeds.Pop();
			PopAnimatorSpeed();
		}

		public override void Update()
		{
			if (animator == null)
				return;

			int tag = animator.GetCurrentAnimatorStateInfo(BASE_LAYER_INDEX).tagHash;
			if (tag != _baseLayerTag)
			{
				int previous = _baseLayerTag;
				_baseLayerTag = tag;
				if (baseLayerTransitionTagEventEnd != null)
					baseLayerTransitionTagEventEnd(previous);
				if (baseLayerTransitionTagEventStart != null)
					baseLayerTransitionTagEventStart(tag);
			}

			if (_watches.Count == 0)
				return;
			foreach (var pair in new List<KeyValuePair<int, Watch>>(_watches))
			{
				var watch = pair.Value;
				bool high = IsHigh(pair.Key);
				bool fire = watch.onLow ? (watch.wasHigh && !high) : (!watch.wasHigh && high);
				watch.wasHigh = high;
				if (fire && watch.callback != null)
					watch.callback();
			}
		}

		private bool IsHigh(int parameterId)
		{
			return animator != null && (animator.GetFloat(parameterId) > 0.5f || animator.GetBool(parameterId));
		}
	}
}
