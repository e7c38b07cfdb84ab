/*
 * Turns the sentry over a fixed rotation time toward the point its targeter returns at entry,
 * after putting the model into idle. The turning sound runs between the Rotate callbacks, and
 * finishing the turn raises TargetingComplete so the owning machine moves on. Deactivate ends the
 * turning sound in case the state is left mid-turn. The state ignores events; a turn is restarted
 * only by a LostTarget transition back into this state.
 */
using System;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	internal class TurningState : IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;
		private IStateMachineEventTriggerer _eventTrigger;
		private Func<Vector3> _targeter;
		private float _rotationTime;

		public TurningState(
			ISentryGunModel model,
			ISentryGunSoundModel soundModel,
			IStateMachineEventTriggerer eventTrigger,
			Func<Vector3> targeter,
			float rotationTime)
		{
			_model = model;
			_soundModel = soundModel;
			_eventTrigger = eventTrigger;
			_targeter = targeter;
			_rotationTime = rotationTime;
		}

		// IStateImplementation Members
		public void Activate()
		{
			_model.StartIdle();

			// The target is sampled once per activation, not tracked during the turn.
			_model.Rotate(_targeter(), _rotationTime,
				() => _soundModel.StartTurning(),
				delegate
				{
					_soundModel.EndTurning();

					_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
				});
		}
		public void Deactivate()
		{
			_soundModel.EndTurning();
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
