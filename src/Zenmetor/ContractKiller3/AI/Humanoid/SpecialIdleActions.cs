/*
 * Drives one-shot animator actions for humanoid idle behaviour and describes which idle action to
 * play. An AtomicAction fires its trigger as soon as it is constructed. Each Tick then watches the
 * tag of the current state on its layer: it waits until the tagged state begins, then calls the
 * completion callback once when that state ends. Abort only raises an animator flag, so completion
 * still depends on the animator leaving the tagged state. The two concrete actions fix the layer,
 * trigger parameter and state tag, and the description classes give value equality so idle choices
 * compare and hash by id.
 */
using System;
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	internal class AtomicAction : IHumanoidAction
	{
		private readonly int _stateTagHash;

		private readonly int _layer;

		private readonly int _actionVarNameHash;

		private readonly int _actionId;

		private readonly Action _onComplete;

		private IAnimatorTools _animatorTools;

		private bool _playingAnimation;

		private static readonly int ABORT_ACTION_PARAM = Animator.StringToHash("AbortIdleAction");

		public AtomicAction(IAnimatorTools animatorTools, int layer, int stateTagHash, int actionVarNameHash, int actionId, Action onComplete)
		{
			_animatorTools = animatorTools;
			_layer = layer;
			_stateTagHash = stateTagHash;
			_actionVarNameHash = actionVarNameHash;
			_actionId = actionId;
			_onComplete = onComplete;
			// Starting in the constructor means the trigger is set at creation, and no separate
			// start call is exposed.
			Start();
		}

		private void Start()
		{
			_playingAnimation = false;
			// Resets the shared abort flag, which an earlier Abort may have left set on the same
			// animator.
			_animatorTools.animator.SetBool(ABORT_ACTION_PARAM, false);
			_animatorTools.SetTrigger(_actionVarNameHash, _actionId);
		}

		public void Abort()
		{
			_animatorTools.animator.SetBool(ABORT_ACTION_PARAM, true);
		}

		public void Tick()
		{
			// With no callback, Tick does nothing, so state tracking is skipped entirely.
			if (_onComplete != null)
			{
				if (!_playingAnimation)
				{
					// Completion is detected in two phases: the tagged state must first be seen,
					// so ticks before the animator enters it do not count as finished.
					if (IsAnimationPlaying(_layer, _stateTagHash))
					{
						_playingAnimation = true;
					}
				}
				else if (!IsAnimationPlaying(_layer, _stateTagHash))
				{
					// Fires once after the state is left.
					_playingAnimation = false;
					_onComplete();
				}
			}
		}

		private bool IsAnimationPlaying(int layer, int stateTagHash)
		{
			return _animatorTools.animator.GetCurrentAnimatorStateInfo(layer).tagHash == stateTagHash;
		}
	}

	internal class GenericIdleAction : AtomicAction
	{
		private static readonly int ACTION_LAYER = 0;

		private static readonly int ACTION_VAR_HASH = Animator.StringToHash("IdleActionTrigger");

		private static readonly int ACTION_STATE_TAG = Animator.StringToHash("idle_action");

		public GenericIdleAction(IAnimatorTools animatorTools, int actionId, Action onComplete)
			: base(animatorTools, ACTION_LAYER, ACTION_STATE_TAG, ACTION_VAR_HASH , actionId, onComplete)
		{
		}
	}

	/// <summary>
	/// All empty descriptions are equal and share one hash, so they group in hash sets.
	/// </summary>
	public class EmptyIdleActionDesc : IEquatable<IIdleActionDesc>, IIdleActionDesc
	{
		public bool Equals(IIdleActionDesc other)
		{
			return Equals((object)other);
		}

		public override bool Equals(object obj)
		{
			return obj is EmptyIdleActionDesc;
		}

		public override int GetHashCode()
		{
			return 0;
		}
	}

	public class SimpleIdleActionDesc : IEquatable<IIdleActionDesc>, IIdleActionDesc
	{
		public int IdleActionId { get; private set; }

		public SimpleIdleActionDesc(int idleActionId)
		{
			IdleActionId = idleActionId;
		}

		public bool Equals(IIdleActionDesc other)
		{
			return Equals((object)other);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return false;
			}
			SimpleIdleActionDesc simpleIdleActionDesc = other as SimpleIdleActionDesc;
			if (simpleIdleActionDesc == null)
			{
				return false;
			}
			return simpleIdleActionDesc.IdleActionId == IdleActionId;
		}

		public override int GetHashCode()
		{
			// Hash is by id, matching equality.
			return IdleActionId.GetHashCode();
		}
	}

	internal class LookBackAction : AtomicAction
	{
		private const int ACTION_LOOK_BACK = 1;

		private static readonly int LOOKING_BACK_TAG_HASH = Animator.StringToHash("lookingBack");

		private static readonly int ACTION_VAR_HASH = Animator.StringToHash("IdleActionTrigger");

		/// <summary>
		/// Reuses the idle trigger parameter with action id 1, but waits on the lookingBack state
		/// tag instead of the generic idle_action tag.
		/// </summary>
		public LookBackAction(IAnimatorTools animatorTools, Action onComplete)
			: base(animatorTools, 0, LOOKING_BACK_TAG_HASH, ACTION_VAR_HASH, 1, onComplete)
		{
		}
	}
}
