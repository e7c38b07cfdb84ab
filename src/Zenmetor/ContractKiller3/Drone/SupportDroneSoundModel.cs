/*
 * Plays a support drone's sounds. The constructor turns the drone reference's seven sound ids into
 * effect instances for idle, move and death, and into effects for the four weapons; the public
 * methods then play or stop them. Weapon shots and death take Position at the moment they play.
 * The idle and move instances only follow Position through Update, which copies it onto whichever
 * of the two was started last. Dispose stops and releases everything the constructor resolved.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.Drone
{
	public class SupportDroneSoundModel : IDisposable, ISupportDroneSoundModel
	{
		/// <summary>
		/// Sound ids copied from the drone reference; they are only used in the constructor to look
		/// up the effects below.
		/// </summary>
		private string _idleSoundId = string.Empty;
		private string _moveSoundId = string.Empty;
		private string _shootMinigunSoundId = string.Empty;
		private string _shootShieldgunSoundId = string.Empty;
		private string _shootRocketLauncherSoundId = string.Empty;
		private string _shootHealgunSoundId = string.Empty;
		private string _deathSoundId = string.Empty;

		/// <summary>
		/// Idle, move and death are instances that can be stopped and repositioned; the weapon
		/// sounds are effects that are played at a given position on each call.
		/// </summary>
		ISoundEffectInstance _idleEffectInstance;
		ISoundEffectInstance _moveEffectInstance;
		ISoundEffect _shootMinigunEffect;
		ISoundEffect _shootRocketLauncherEffect;
		ISoundEffect _shootShieldgunEffect;
		ISoundEffect _shootHealgunEffect;
		ISoundEffectInstance _deathSoundEffectInstance;

		/// <summary>
		/// The idle or move instance started last, which Update moves to Position; the Stop methods
		/// leave it set, and Die does not change it.
		/// </summary>
		ISoundEffectInstance _currentPlayingEffect = null;


		#region ISupportDroneSoundModel
		/// <summary>
		/// Drone world position used by the shoot methods, Die and Update; idle and move sounds
		/// only pick up a new value when Update runs.
		/// </summary>
		public Vector3 Position { get; set; }

		public void StartIdle ()
		{
			// Recorded before playing so the next Update repositions the idle sound.
			_currentPlayingEffect = _idleEffectInstance;
			_idleEffectInstance.Play ();
		}

		public void StopIdle ()
		{
			_idleEffectInstance.Stop ();
		}

		public void StartMove ()
		{
			_currentPlayingEffect = _moveEffectInstance;
			_moveEffectInstance.Play ();
		}

		public void StopMove ()
		{
			_moveEffectInstance.Stop ();
		}

		public void ShootMinigun ()
		{
			_shootMinigunEffect.Play (Position);
		}

		public void ShootShieldgun ()
		{
			_shootShieldgunEffect.Play (Position);
		}

		public void ShootRocketLauncher ()
		{
			_shootRocketLauncherEffect.Play (Position);
		}

		public void ShootHealgun ()
		{
			_shootHealgunEffect.Play (Position);
		}

		public void Die ()
		{
			// The death instance is positioned once here; Update never moves it afterwards.
			_deathSoundEffectInstance.position = Position;
			_deathSoundEffectInstance.Play ();
		}
		#endregion

		/// <summary>
		/// The ids are stored even when no sound manager exists, but the effects are only resolved
		/// when one does.
		/// </summary>
		public SupportDroneSoundModel (SupportDroneRef droneRef)
		{
			_idleSoundId = droneRef.idle_sound_id;
			_moveSoundId = droneRef.move_sound_id;
			_shootMinigunSoundId = droneRef.shoot_minigun_sound_id;
			_shootShieldgunSoundId = droneRef.shoot_shield_gun_sound_id;
			_shootRocketLauncherSoundId = droneRef.shoot_rocket_launcher_sound_id;
			_shootHealgunSoundId = droneRef.shoot_heal_gun_sound_id;
			_deathSoundId = droneRef.death_sound_id;

			// When no sound manager exists every effect field stays null, and every Play and Stop
			// here would then throw.
			if (SoundManager.SoundManager.Instance != null)
			{
				_idleEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance (_idleSoundId);
				_moveEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance (_moveSoundId);

				_shootMinigunEffect = SoundManager.SoundManager.Instance.GetEffect (_shootMinigunSoundId);
				_shootRocketLauncherEffect = SoundManager.SoundManager.Instance.GetEffect (_shootRocketLauncherSoundId);
				_shootShieldgunEffect = SoundManager.SoundManager.Instance.GetEffect (_shootShieldgunSoundId);
				_shootHealgunEffect = SoundManager.SoundManager.Instance.GetEffect (_shootHealgunSoundId);

				_deathSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance (_deathSoundId);
			}
		}

		public void Dispose ()
		{
			_currentPlayingEffect = null;
			// The idle instance serves as the marker for whether the constructor resolved the
			// effects; if it is null, only the current effect is cleared.
			if (_idleEffectInstance == null)
				return;
			// The three instances are stopped before being released; the weapon effects are only
			// disposed.
			_idleEffectInstance.Stop ();
			_moveEffectInstance.Stop ();
			_deathSoundEffectInstance.Stop ();

			_idleEffectInstance.Dispose ();
			_moveEffectInstance.Dispose ();

			_shootMinigunEffect.Dispose ();
			_shootRocketLauncherEffect.Dispose ();
			_shootShieldgunEffect.Dispose ();
			_shootHealgunEffect.Dispose ();

			_deathSoundEffectInstance.Dispose ();
		}

		/// <summary>
		/// Update this instance.
		/// Updates position of currently playing sound. 
		/// This is hack, because of unsuported Set Position of Move or Idle sound.
		/// </summary>
		public void Update ()
		{
			// Needs StartIdle or StartMove to have run, and Dispose not to have run, because the
			// current effect is null otherwise.
			_currentPlayingEffect.position = Position;
		}
	}
}
