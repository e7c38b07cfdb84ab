/*
 * Plays throwable-weapon sound effects by name at a position, fetching each effect from the
 * SoundManager on first use and caching it for later plays.
 */
using UnityEngine;
using Zenmetor.SoundManager;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class ThrowableWeaponSounds
	{
		Dictionary<string,ISoundEffect> _sounds = new Dictionary<string, ISoundEffect>();

		public ThrowableWeaponSounds ()
		{
		}

		public void Init()
		{
			// Init and Release both just empty the cache, so effects are fetched again afterwards.
			Release();
		}

		public void Release()
		{
			_sounds.Clear();
		}

		public void Play(string sound, Vector3 pos)
		{
			ISoundEffect effect = null;
			// Only a cache miss fetches the effect; later plays reuse it.
			if (!_sounds.TryGetValue(sound, out effect))
			{
				effect = AddSound(sound);
			}

			effect.Play (pos);
		}

		ISoundEffect AddSound(string paramName)
		{
			_sounds[paramName] = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(paramName);
			return _sounds[paramName];
		}
	}
}
