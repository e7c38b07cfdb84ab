/*
 * Builds the behaviour state machine for an enemy support drone. The drone starts idle and becomes
 * active on EnemyAlerted. Killed moves it to death from either idle or active, and death has no
 * outgoing transition. Start, Stop and TriggerEvent are passed unchanged to the
 * GenericStateMachine.
 */
using System.Collections.Generic;

using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneStateMachine_Enemy : IStateMachine
	{
		private GenericStateMachine _stateMachine;
		private ISupportDroneControllable _droneControllable;
		private IStateHandle _activeState;
		private IStateHandle _idleState;
		private IStateHandle _deathState;

		public SupportDroneStateMachine_Enemy (ISupportDroneControllable me)
		{
			_stateMachine = new GenericStateMachine ();
			_activeState = _stateMachine.CreateHandle (new ActiveState_Enemy (me));
			_idleState = _stateMachine.CreateHandle (new IdleState (me));
			_deathState = _stateMachine.CreateHandle (new DeathState (me));

			// ConstructTransitions is an iterator, so its body runs only when enumerated, after
			// all three handles above have been assigned.
			_stateMachine.Init (_idleState, ConstructTransitions ());
		}

		IEnumerable<ITransition> ConstructTransitions ()
		{
			yield return new Transition<SupportDroneEvents.EnemyAlerted> (_idleState, _activeState);

			yield return new Transition<SupportDroneEvents.Killed> (_idleState, _deathState);
			yield return new Transition<SupportDroneEvents.Killed> (_activeState, _deathState);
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
