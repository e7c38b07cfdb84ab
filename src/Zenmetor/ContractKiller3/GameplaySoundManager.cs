/*
 * Gets one sound effect per explosion kind from the shared sound manager in Init, then subscribes
 * to gameplay sound messages. Each message plays the matching effect at its world position.
 * Release unsubscribes, disposes every effect and clears the table, so Init and Release are meant
 * to alternate.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Plays the sounds of the level's objects (explosions) where GameplaySoundMessage says, for as
	/// long as the mission runs: from Init to Release.
	/// </summary>
	public class GameplaySoundManager : Message.ISubscriber, GameplaySoundMessage.ISubscriber
	{
		public enum Sound
		{
			Explosion,
			BarrelExplosion,
			CarExplosion,
			SGExplosion,
		}

		/// <summary>
		/// Several kinds share "exx_1", yet each kind still gets its own GetEffect call and its own
		/// entry in `_effects`.
		/// </summary>
		static readonly Dictionary<Sound, string> SOUND_IDS = new Dictionary<Sound, string>
		{
			{ Sound.Explosion, "exx_1" },
			{ Sound.BarrelExplosion, "exx_1" },
			{ Sound.CarExplosion, "exx_car" },
			{ Sound.SGExplosion, "exx_1" },
		};

		/// <summary>
		/// Filled by Init and emptied by Release. A sound with no entry is skipped quietly by
		/// OnGameplaySound.
		/// </summary>
		readonly Dictionary<Sound, ISoundEffect> _effects = new Dictionary<Sound, ISoundEffect>();

		public void Init()
		{
			foreach (var pair in SOUND_IDS)
				_effects[pair.Key] = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(pair.Value);
			GameMessenger.Get<GameplaySoundMessage>().Subscribe(this);
		}

		public void Release()
		{
			// Unsubscribing comes before disposal, so later sends no longer reach this manager
			// while its effects are being disposed.
			GameMessenger.Get<GameplaySoundMessage>().Unsubscribe(this);
			foreach (var effect in _effects.Values)
				effect.Dispose();
			_effects.Clear();
		}

		public void OnGameplaySound(Sound sound, Vector3 position)
		{
			ISoundEffect effect;
			if (_effects.TryGetValue(sound, out effect))
				effect.Play(position);
		}
	}
}
