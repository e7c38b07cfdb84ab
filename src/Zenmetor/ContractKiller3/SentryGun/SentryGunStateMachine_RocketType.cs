/*
 * Builds the rocket sentry's behaviour as a GenericStateMachine that alternates between turning
 * and firing. After Alerted wakes it from sleep, a 1 s initial turn leads to RocketShotState. When
 * that state raises NeedsRetargeting, the gun enters a turning state timed by the template's
 * rotation_time and returns to firing once that state raises TargetingComplete. Killed leads to
 * death from sleep, both turning states and firing, and FinalSequenceState leads to an idle final
 * state from all of these except sleep. Every state aims with the same targetGetter.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGunStateMachine_RocketType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
	{
		private GenericStateMachine _stateMachine;

		private IStateHandle _sleepState;
		private IStateHandle _initialAimingState;
		private IStateHandle _turningState;
		private IStateHandle _firingState;
		private IStateHandle _deathState;
		private IStateHandle _finalSequenceState;

		public SentryGunStateMachine_RocketType(
			ISentryGunModel model,
			ISentryGunSoundModel soundModel,
			Func<Vector3> targetGetter,
			SentryGunRef sgRef,
			SentryGunWeapon_Base weapon,
			ICoroutineRunner runner)
		{
			// Read here only for rotation_time; RocketShotState looks up the same template itself.
			SentryGunTemplateRef templateRef = Zenmetor.ContractKiller3.PrototypeGame.Mission.GetTemplateRef(sgRef) as SentryGunTemplateRef;

			_stateMachine = new GenericStateMachine();

			_sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
			_initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, 1f));
			// A second TurningState instance: the initial turn always takes 1 s, while retargeting
			// turns use rotation_time.
			_turningState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, templateRef.rotation_time));
			_firingState = _stateMachine.CreateHandle(new RocketShotState(model, soundModel, _stateMachine, runner, targetGetter, weapon, sgRef));
			_deathState = _stateMachine.CreateHandle(new DeathState(model, soundModel));
			_finalSequenceState = _stateMachine.CreateHandle(new ShutupState(model));
			
			// Handles must all exist before Init, since the transition iterator reads the fields
			// when it is enumerated.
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
			yield return new Transition<SentryGunEvents.Killed>(_sleepState, _deathState);

			yield return new Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _firingState);
			yield return new Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
			yield return new Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);

			yield return new Transition<SentryGunEvents.TargetingComplete>(_turningState, _firingState);
			yield return new Transition<SentryGunEvents.LostTarget>(_turningState, _turningState);		// reinit Rotate routine
			yield return new Transition<SentryGunEvents.Killed>(_turningState, _deathState);
			yield return new Transition<SentryGunEvents.FinalSequenceState>(_turningState, _finalSequenceState);

			// No LostTarget transition leaves firing; RocketShotState turns that event into a
			// NeedsRetargeting of its own.
			yield return new Transition<SentryGunEvents.NeedsRetargeting>(_firingState, _turningState);
			yield return new Transition<SentryGunEvents.Killed>(_firingState, _deathState);
			yield return new Transition<SentryGunEvents.FinalSequenceState>(_firingState, _finalSequenceState);
		}

		// IDebugInfo members
		public string DebugInfo
		{
			get { return "none"; }
		}
	}
}
