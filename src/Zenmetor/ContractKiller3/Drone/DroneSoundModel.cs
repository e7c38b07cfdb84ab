/*
 * Fetches a drone's five sounds from the sound manager once, by the ids in its ref. StartIdle and
 * StartMove play looping instances and make the started one the instance that Update moves to
 * Position. Die stops both loops and plays the death sound at the last position. Activate and
 * Shoot play one-shot effects at Position. The drone sets Position and calls Update each frame,
 * and calls Dispose when it is destroyed.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.Drone
{
	/// <summary>
	/// Holds one enemy drone's sounds, fetched by the ids of its ref: looping idle and move sounds
	/// are instances that follow Position, activation and shots are one-shot effects.
	/// </summary>
	public class DroneSoundModel : IDroneSoundModel
	{
		ISoundEffect _activateEffect;
		ISoundEffect _shootEffect;
		ISoundEffectInstance _idleEffectInstance;
		ISoundEffectInstance _moveEffectInstance;
		ISoundEffectInstance _deathSoundEffectInstance;

		/// <summary>
		/// Only this loop follows Position; starting one loop doesn't stop the other, so callers
		/// stop it with StopIdle or StopMove.
		/// </summary>
		ISoundEffectInstance _currentPlayingEffect = null;

		public Vector3 Position { get; set; }

		public DroneSoundModel(IDroneSoundRef droneRef)
		{
			_activateEffect = SoundManager.SoundManager.Instance.GetEffect(droneRef.activate_sound_id);
			_shootEffect = SoundManager.SoundManager.Instance.GetEffect(droneRef.shoot_sound_id);
			_idleEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(droneRef.idle_sound_id);
			_moveEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(droneRef.move_sound_id);
			_deathSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(droneRef.death_sound_id);
		}

		public void Activate()
		{
			_activateEffect.Play(Position);
		}

		public void StartIdle()
		{
			_currentPlayingEffect = _idleEffectInstance;
			_idleEffectInstance.Play();
		}

		public void StopIdle()
		{
			_idleEffectInstance.Stop();
		}

		public void StartMove()
		{
			_currentPlayingEffect = _moveEffectInstance;
			_moveEffectInstance.Play();
		}

		public void StopMove()
		{
			_moveEffectInstance.Stop();
		}

		public void Shoot()
		{
			_shootEffect.Play(Position);
		}

		public void Die()
		{
			_currentPlayingEffect = null;
			_idleEffectInstance.Stop();
			_moveEffectInstance.Stop();
			// Placed once at death; the death sound isn't moved afterwards, because the current
			// effect is cleared.
			_deathSoundEffectInstance.position = Position;
			_deathSoundEffectInstance.Play();
		}

		/// <summary>
		/// Moves the playing loop to Position.
		/// </summary>
		public void Update()
		{
			// Stop doesn't clear the current effect, so a stopped loop keeps being moved until
			// another starts or Die runs.
			if (_currentPlayingEffect != null)
				_currentPlayingEffect.position = Position;
		}

		public void Dispose()
		{
			// Cleared so a later Update doesn't touch disposed instances.
			_currentPlayingEffect = null;
			_idleEffectInstance.Dispose();
			_moveEffectInstance.Dispose();
			_deathSoundEffectInstance.Dispose();
			_activateEffect.Dispose();
			_shootEffect.Dispose();
		}
	}
}
