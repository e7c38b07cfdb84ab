/*
 * Builds the behaviour state machine for the player's support drone. The drone starts idle,
 * becomes active on EnemyAlerted and returns to idle on AllEnemiesKilled. From either state,
 * FinalSequenceState moves it into a ShutupState that no transition leaves. Start, Stop and
 * TriggerEvent pass straight through to the GenericStateMachine.
 */
using System.Collections.Generic;

using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneStateMachine_Player : IStateMachine
	{
		private GenericStateMachine _stateMachine;
		private ISupportDroneControllable _droneControllable;
		private IStateHandle _activeState;
		private IStateHandle _idleState;
		private IStateHandle _finalSequenceState;

		public SupportDroneStateMachine_Player (ISupportDroneControllable me)
		{
			_stateMachine = new GenericStateMachine ();
			_activeState = _stateMachine.CreateHandle (new ActiveState_Player (me));
			_idleState = _stateMachine.CreateHandle (new IdleState (me));
			_finalSequenceState = _stateMachine.CreateHandle (new ShutupState (me));

			// The iterator body runs only when enumerated, after all three handles above exist.
			_stateMachine.Init (_idleState, ConstructTransitions ());
		}

		IEnumerable<ITransition> ConstructTransitions ()
		{
			yield return new Transition<SupportDroneEvents.EnemyAlerted> (_idleState, _activeState);
			yield return new Transition<SupportDroneEvents.AllEnemiesKilled> (_activeState, _idleState);

			// FinalSequenceState is listed from both states, so the final sequence is entered
			// whether the drone is fighting or idle at the time.
			yield return new Transition<SupportDroneEvents.FinalSequenceState> (_activeState, _finalSequenceState);
			yield return new Transition<SupportDroneEvents.FinalSequenceState> (_idleState, _finalSequenceState);
		}

		#region IStateMachine
		public void Start ()
		{
			_stateMachine.Start ();
		}

		public void Stop ()
		{
			_stateMachine.Stop ();
		}

		public void TriggerEvent (object triggeredEvent)
		{
			_stateMachine.TriggerEvent (triggeredEvent);
		}

		public string DebugInfo
		{
			get
			{
				return "none";
			}
		}


		#endregion

	}
}
