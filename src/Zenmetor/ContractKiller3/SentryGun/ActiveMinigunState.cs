/*
 * Drives a minigun sentry while it is engaged. On entry it starts a burst loop and turns toward
 * the rotation target, while a second coroutine keeps nudging aim toward the shooting target
 * between turns. The _isRotating flag is set and cleared by the Rotate callbacks, and both
 * coroutines read it: it pauses aim adjustment and turns shots into zero-damage shots while the
 * gun is swinging. A LostTarget event repeats the entry turn. Leaving the state silences the
 * turning and spin sounds and stops the runner's coroutines.
 */
using System;
using System.Collections;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	internal class ActiveMinigunState : IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;
		private IStateMachineEventTriggerer _eventTrigger;
		private Func<Vector3> _rotationTargeter;
		private Func<Vector3> _shootingTargeter;
		private SentryGunTemplateRef _templateRef;
		private ICoroutineRunner _runner;
		private SentryGunWeapon_Base _weapon;
		/// <summary>
		/// True between the start and end callbacks of a full Rotate; shots fired meanwhile get a
		/// zero damage multiplier.
		/// </summary>
		private bool _isRotating;

		public ActiveMinigunState(
			ISentryGunModel model,
			ISentryGunSoundModel soundModel,
			IStateMachineEventTriggerer eventTrigger,
			SentryGunWeapon_Base weapon,
			Func<Vector3> rotationTargeter,
			Func<Vector3> shootingTargeter,
			SentryGunRef sgRef,
			ICoroutineRunner runner)
		{
			_model = model;
			_soundModel = soundModel;
			_eventTrigger = eventTrigger;
			_rotationTargeter = rotationTargeter;
			_shootingTargeter = shootingTargeter;
			_templateRef = Zenmetor.ContractKiller3.PrototypeGame.Mission.GetTemplateRef(sgRef) as SentryGunTemplateRef;
			_weapon = weapon;
			_runner = runner;
		}

		// IStateImplementation Members
		public void Activate()
		{
			_runner.StartCoroutine(ShootingCoroutine());

			_model.Rotate(_rotationTargeter(), _templateRef.rotation_time,
				delegate
				{
					_soundModel.StartTurning();
					_isRotating = true;
				},
				delegate
				{
					_soundModel.EndTurning();
					_isRotating = false;
					_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
				});
		}
		public void Deactivate()
		{
			_soundModel.EndTurning();
			_soundModel.StopSteadySpin();

			// Also ends the loops of ShootingCoroutine and AdjustTargetingCoroutine, which never
			// exit on their own.
			_runner.StopAllCoroutines();
		}

		// Events' processing -->
		
		private IEnumerator ShootingCoroutine()
		{
			_runner.StartCoroutine(AdjustTargetingCoroutine());
			
			// Number of callback ticks kept silent at the start of each burst, covering about 0.3
			// s of spin-up. With a 0.1 s shotInterval it is 3, so ticks with count 0 to 3 fire
			// nothing and the first shot comes at count 4.
			int skip_shots = (int)(0.3f / _weapon.shotInterval);

			while (true)				// Don't stop it! It should continue to shoot until state change (death)
			{
				// Declared inside the loop so every burst gets its own counter, which restarts
				// both the steady-spin sound and the silent spin-up ticks.
				int count = 0;
				_model.StartShoot(_weapon.shotInterval, delegate
				{
					if (count == 0)
						_soundModel.StartSteadySpin();

					if (count > skip_shots)
					{
						// While turning, shots are still made but with multiplier 0, which
						// SentryGunWeapon_Minigun treats as no damage.
						if (!_isRotating)
						{
							_weapon.MakeForwardShot(1);
						}
						else
						{
							_weapon.MakeForwardShot(0);
						}
					}

					++count;
				});

				// Burst length and the pause after it are each drawn afresh from the template's
				// min/max range on every pass.
				float shooting_duration = UnityEngine.Random.Range(_templateRef.shooting_duration_min, _templateRef.shooting_duration_max);
				yield return new WaitForSeconds(shooting_duration);

				_soundModel.StopSteadySpin();
				_soundModel.SpinDown();
				_model.StartIdle();

				float shooting_interval = UnityEngine.Random.Range(_templateRef.shooting_interval_min, _templateRef.shooting_interval_max);
				yield return new WaitForSeconds(shooting_interval);
			}
		}

		private IEnumerator AdjustTargetingCoroutine()
		{
			while (true)
			{
				// Waits out a full turn so the short 0.25 s re-aims don't compete with the Rotate
				// started by Activate or OnEvent.
				while (_isRotating)
					yield return null;

				// Passes no callbacks, so these small corrections leave _isRotating and the
				// turning sound untouched and raise no event.
				_model.Rotate(_shootingTargeter(), 0.25f, null, null);
				yield return new WaitForSeconds(0.25f);
			}
		}

		public void OnEvent(object triggeredEvent)
		{
			if (triggeredEvent is SentryGunEvents.LostTarget)
			{
				_model.Rotate(_rotationTargeter(), _templateRef.rotation_time,
					delegate
					{
						_soundModel.StartTurning();
						_isRotating = true;
					},
					delegate
					{
						_soundModel.EndTurning();
						_isRotating = false;
						_eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
					});
			}
		}

		// <-- Events processing
	}
}
