/*
 * Owns one instance of every player state, updates the current one each frame, and carries out the
 * state changes that states request. In each Update, CheckStateSwitch copies a requesting state's
 * TargetStatesQueue into _statesQueue. UpdateStatesQueue then switches to the next queued type
 * whenever the current state reports IsStateReadyToSwitch. An objective result skips the queue and
 * jumps straight to PlayerStateFinalSequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateMachine : MonoBehaviour,
      Message.ISubscriber,
      MessageObjectiveResult.ISubscriber
	{
		private PlayerState _state;
		private Queue<Type> _statesQueue;
		private InputMessageState _messageState;
		
		public PlayerState State { get { return _state; } }
		
		/// <summary>
		/// One instance per type, reused across entries, so states must reset per-entry data in
		/// OnEnter.
		/// </summary>
		private List<PlayerState> States = new List<PlayerState>
		{
			new PlayerStateThirdPerson(),
			new PlayerStateFirstPerson(),
			new PlayerStateInScope(),
			new PlayerStateTransitionTo1(),
			new PlayerStateTransitionTo3(),
			new PlayerStateTransitionToRun(),
			new PlayerStateTransitionToS(),
			new PlayerStatePrepareToThrow(),
			new PlayerStateThrow(),
			new PlayerStateHideThrowable(),
			new PlayerStateInLawRocketScope(),
			new PlayerStateFire(),
			new PlayerStateReload3(),
			new PlayerStateChangeWeapon1(),
			new PlayerStateChangeWeapon3(),
			new PlayerStateMoveToNode(),
			new PlayerStateRun(),
			new PlayerStateArriveToCover(),
			new PlayerStateWaitForDoor(),
			new PlayerStateFinalSequence(),
			new PlayerStateArriveToDoorCover(),
			new PlayerStateHideWeapon(),
			new PlayerStatePlantingBomb(),
			new PlayerStateWaitForAnimation(),
			new PlayerStateReload1(),
			new PlayerStateBolt1(),
			new PlayerStateBoltS()
		};

		public PlayerState GetState(Type stateType)
		{
			// Matches the exact type. The generic overload below also matches subclasses and
			// returns the first hit in list order.
			return States.Find(state => state.GetType() == stateType);
		}
		
		public T GetState<T>() where T : PlayerState
		{
			return States.Find(state => state is T) as T;
		}

		public bool InputMessageActive(MessageInput.Type inputType)
    {
			return _messageState.IsActive(inputType);
    }

		private void Awake()
		{
			// The InputMessageState queried by InputMessageActive is added as a component on this
			// same GameObject.
			_messageState = gameObject.AddComponent<InputMessageState>();

      GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
		}

		private void Start()
		{
			foreach (PlayerState state in States)
			{
				// All states are initialised before the first Enter, so GetState calls made inside
				// any OnEnter find initialised instances.
				state.Init(this);
			}

			SwitchToState(typeof(PlayerStateThirdPerson));
		}

		private void OnDestroy()
		{
      GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(this);
      // Relies on Start having set a current state.
      _state.Exit();
			_state.Destroy();
			_state = null;
			if (_statesQueue != null)
			{
				_statesQueue.Clear();
				_statesQueue = null;
			}
			_messageState = null;
		}

		private void Update()
		{
			_state.Update();
			CheckStateSwitch();
			UpdateStatesQueue();
		}

    #region MessageObjectiveResult
    public void OnObjectiveResult(ObjectiveResult result)
    {
      SwitchToStateImmediate(typeof(PlayerStateFinalSequence));
    }
    #endregion MessageObjectiveResult
    
    private void CheckStateSwitch()
		{
			// While a queue is in progress, new requests are taken only if the current state
			// reports Interruption. They are then appended, so pending [A, B] plus a request for
			// [C] becomes [A, B, C].
			if (_statesQueue != null && !_state.Interruption)
			{
				return;
			}

			if (_state.NeedToBeChanged)
			{
				if (_statesQueue == null)
				{
					_statesQueue = new Queue<Type>();
				}

				foreach (Type type in _state.TargetStatesQueue)
				{
					_statesQueue.Enqueue(type);
				}
				
				// Emptied so the same targets are not enqueued again on the next frame.
				_state.TargetStatesQueue.Clear();
			}
		}

		private void UpdateStatesQueue()
		{
			if (_statesQueue == null)
			{
				return;
			}

			// At most one switch per frame, so a queue of PlayerStateTransitionToRun then
			// PlayerStateRun takes at least two frames.
			if (_state.IsStateReadyToSwitch())
			{
				Type type = _statesQueue.Dequeue();
				SwitchToState(type);
				if (_statesQueue != null && _statesQueue.Count <= 0)
				{
					// A null queue is the signal CheckStateSwitch uses to mean that no sequence is
					// in progress.
					_statesQueue = null;
				}
			}
		}

		private void SwitchToState(Type targetStateType)
		{
			if (_state != null)
			{
				// The old state exits before the new one enters, and the new state receives the
				// old one as prevState.
				_state.Exit();
			}
			PlayerState prevState = _state;
			_state = GetState(targetStateType);
			_state.Enter(prevState);
		}

		private void SwitchToStateImmediate(Type targetStateType)
		{
			// Any remaining queued states are discarded.
			if (_statesQueue != null)
			{
				_statesQueue.Clear();
				_statesQueue = null;
			}
			SwitchToState(targetStateType);
		}
	}
}
