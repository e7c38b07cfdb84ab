/*
 * Builds the minigun sentry's behaviour as a GenericStateMachine. The sentry sleeps until Alerted,
 * makes a fixed 1 s turn toward the rotation target, then enters the active shooting state; Killed
 * leads to death and FinalSequenceState to an idle final state. The states get the inner machine
 * as their event triggerer, so events they raise go straight to it, while outside callers reach it
 * through TriggerEvent. Start and Stop simply forward to it.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGunStateMachine_MinigunType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
	{
		private GenericStateMachine _stateMachine;

		private IStateHandle _sleepState;
		private IStateHandle _initialAimingState;
		private IStateHandle _activeState;
		private IStateHandle _deathState;
		private IStateHandle _finalSequenceState;

		public SentryGunStateMachine_MinigunType(
			ISentryGunModel model,
			ISentryGunSoundModel soundModel,
			Func<Vector3> rotationTargeter,
			Func<Vector3> shootingTargeter,
			SentryGunRef sgRef,
			SentryGunWeapon_Base weapon,
			ICoroutineRunner runner)
		{
			_stateMachine = new GenericStateMachine();

			_sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
			// Initial aiming always takes 1 s; the template's rotation_time is used only by the
			// active state's turns.
			_initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, rotationTargeter, 1f));
			_activeState = _stateMachine.CreateHandle(new ActiveMinigunState(model, soundModel, _stateMachine, weapon, rotationTargeter, shootingTargeter, sgRef, runner));
			_deathState = _stateMachine.CreateHandle(new DeathState(model, soundModel));
			_finalSequenceState = _stateMachine.CreateHandle(new ShutupState(model));
			
			// Every handle is created before Init, because the ConstructTransitions iterator reads
			// the handle fields when it is enumerated.
			_stateMachine.Init(_sleepState, ConstructTransitions());
		}

		// IStateMachine Members
		public void Start()
		{
			_stateMachine.Start();
		}
		public void Stop()
		{
			_stateMachine.Stop();
		}

		public void TriggerEvent(object triggeredEvent)
		{
			_stateMachine.TriggerEvent(triggeredEvent);
		}

		private IEnumerable<ITransition> ConstructTransitions()
		{
			yield return new Transition<SentryGunEvents.Alerted>(_sleepState, _initialAimingState);
			// Sleep has no FinalSequenceState transition, so the final state is entered only from
			// aiming or active.
			yield return new Transition<SentryGunEvents.Killed>(_sleepState, _deathState);

			yield return new Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _activeState);
			yield return new Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
			yield return new Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);

			// The active state has no TargetingComplete or LostTarget transition; it handles
			// LostTarget itself in OnEvent. Death and the final state have no outgoing
			// transitions.
			yield return new Transition<SentryGunEvents.Killed>(_activeState, _deathState);
			yield return new Transition<SentryGunEvents.FinalSequenceState>(_activeState, _finalSequenceState);
		}

		// IDebugInfo members
		public string DebugInfo
		{
			get { return "none"; }
		}
	}
}
