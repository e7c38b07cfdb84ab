/*
 * Plays one sentry gun's sounds, using the ids in its template, with every effect fetched from the
 * sound manager at construction. One-shot effects play at the last position set. The spin and
 * turning loops are moved on every Position set and run between their start and stop calls.
 * Deactivate, Die and Dispose all stop both loops first.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// One sentry gun's sounds, by the ids of its template: the turning and the steady spin are
	/// loops that follow Position, activation, spin-up, spin-down and death are played once there.
	/// </summary>
	public class SentryGunSoundModel : ISentryGunSoundModel
	{
		private readonly ISoundEffect _activateEffect;
		private readonly ISoundEffect _spinUpEffect;
		private readonly ISoundEffect _spinDownEffect;
		private readonly ISoundEffect _deathEffect;
		private readonly ISoundEffectInstance _spinLoop;
		private readonly ISoundEffectInstance _turningLoop;

		private Vector3 _position;

		public SentryGunSoundModel(SentryGunRef sentryGunRef, SentryGunTemplateRef templateRef)
		{
			var sounds = SoundManager.SoundManager.Instance;
			_activateEffect = sounds.GetEffect(templateRef.activate_sound_id);
			_spinUpEffect = sounds.GetEffect(templateRef.spinup_start_sound_id);
			_spinDownEffect = sounds.GetEffect(templateRef.spinup_end_sound_id);
			_deathEffect = sounds.GetEffect(templateRef.death_sound_id);
			_spinLoop = sounds.GetEffectInstance(templateRef.spinup_loop_sound_id);
			_turningLoop = sounds.GetEffectInstance(templateRef.rotation_sound_id);
		}

		public Vector3 Position
		{
			get { return _position; }
			set
			{
				// Only the loops are moved here. One-shots read the stored position when they
				// start, so Position must be set before Activate, SpinUp, SpinDown or Die.
				_position = value;
				_spinLoop.position = value;
				_turningLoop.position = value;
			}
		}

		public void Activate()
		{
			_activateEffect.Play(_position);
		}

		public void Deactivate()
		{
			_spinLoop.Stop();
			_turningLoop.Stop();
		}

		public void SpinUp()
		{
			_spinUpEffect.Play(_position);
		}

		public void StartSteadySpin()
		{
			_spinLoop.Play();
		}

		public void StopSteadySpin()
		{
			_spinLoop.Stop();
		}

		public void SpinDown()
		{
			_spinDownEffect.Play(_position);
		}

		public void StartTurning()
		{
			_turningLoop.Play();
		}

		public void EndTurning()
		{
			_turningLoop.Stop();
		}

		public void Die()
		{
			Deactivate();
			_deathEffect.Play(_position);
		}

		public void Dispose()
		{
			// The loops are stopped before their instances are released, and every effect is
			// released, so the model must not be used after this.
			Deactivate();
			_activateEffect.Dispose();
			_spinUpEffect.Dispose();
			_spinDownEffect.Dispose();
			_deathEffect.Dispose();
			_spinLoop.Dispose();
			_turningLoop.Dispose();
		}
	}
}
