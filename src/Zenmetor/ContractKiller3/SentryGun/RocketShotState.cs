/*
 * Fires single rockets at a point chosen once when the firing coroutine starts, in a loop of
 * spin-up, one shot, spin-down and a random pause. A LostTarget event only sets _needRetargeting.
 * The coroutine checks that flag before each aim and right after each shot, then raises
 * NeedsRetargeting, which the rocket state machine maps to its turning state. _aiming tracks
 * whether an aiming-started message is still unanswered, so Deactivate can send the matching
 * finished message when the state is left mid-aim.
 */
using System;
using System.Collections;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	internal class RocketShotState : IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;
		private IStateMachineEventTriggerer _eventTrigger;
		private SentryGunWeapon_Base _weapon;
		private Func<Vector3> _targeter;
		private ICoroutineRunner _runner;
		private SentryGunTemplateRef _templateRef;
		private bool _aiming;
		private bool _needRetargeting;

		public RocketShotState(
			ISentryGunModel model,
			ISentryGunSoundModel soundModel,
			IStateMachineEventTriggerer eventTrigger,
			ICoroutineRunner runner,
			Func<Vector3> targeter,
			SentryGunWeapon_Base weapon,
			SentryGunRef sgRef)
		{
			_model = model;
			_soundModel = soundModel;
			_eventTrigger = eventTrigger;
			_runner = runner;
			_weapon = weapon;
			_targeter = targeter;
			_templateRef = Zenmetor.ContractKiller3.PrototypeGame.Mission.GetTemplateRef(sgRef) as SentryGunTemplateRef;
		}

		// IStateImplementation Members
		public void Activate()
		{
			// Cleared on entry as well as on exit, so a flag left from an earlier stay can't
			// trigger a retarget at once.
			_needRetargeting = false;
			_runner.StartCoroutine(ShotCoroutine());
		}

		private IEnumerator ShotCoroutine()
		{
			// Read once per coroutine, so every rocket in this stay goes to the same point; a
			// fresh point comes only when Activate starts a new coroutine.
			Vector3 targetPoint = _targeter();

			while (true)				// Don't stop it! It should continue to shoot until state change (death)
			{
				if (_needRetargeting)
				{
					_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);

					// a little bit time for performance
					yield return null;
				}

				/* ----------------------- SHOOTING ------------------------ */
				bool doShot = false;
				// The callback below starts the steady spin only on its first call and fires only
				// after doShot has been set once spinup_time has passed.
				bool first = true;

				_aiming = true;

				_soundModel.SpinUp();

				GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, targetPoint, false);

				_model.StartShoot(0.5f, delegate
				{
					if (first)
					{
						_soundModel.StartSteadySpin();
						first = false;
					}
					if (doShot)
					{
						// Reset before firing so later calls of the callback in this cycle can't
						// launch a second rocket.
						doShot = false;
						_weapon.MakeShotToTarget(targetPoint, 1);

						_soundModel.StopSteadySpin();
						_soundModel.SpinDown();
						_model.StartIdle();

						// Cleared before the retarget event is raised, so a Deactivate it causes
						// won't send a second finished message.
						_aiming = false;

						GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);

						if (_needRetargeting)
						{
							_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);
						}
					}
				});

				yield return new WaitForSeconds(_templateRef.spinup_time);
				doShot = true;
				/* ------------------- end of SHOOTING --------------------- */

				float nextShotInterval = UnityEngine.Random.Range(_templateRef.shooting_interval_min, _templateRef.shooting_interval_max);
				yield return new WaitForSeconds(nextShotInterval);
			} 
		}

		public void Deactivate()
		{
			_soundModel.StopSteadySpin();
			_soundModel.SpinDown();

			// Pairs the aiming-started message when the state is left between SpinUp and the shot.
			if (_aiming)
			{
				GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);
			}

			_runner.StopAllCoroutines();
			_aiming = false;
			_needRetargeting = false;
		}

		// Events' processing -->

		public void OnEvent(object triggeredEvent)
		{
			if (triggeredEvent is SentryGunEvents.LostTarget)
			{
				_needRetargeting = true;
			}
		}

		// <-- Events processing
	}
}
