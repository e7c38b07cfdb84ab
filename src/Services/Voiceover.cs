/*
 * Plays occasional voice lines from the current voiceover set. HandlePlacement looks up the entry
 * for a placement type, rolls that entry's probability, picks one of its sounds at random and
 * plays it through SoundManager, then blocks further lines for systemTimeout seconds.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Services
{
	public class Voiceover : Service
	{
        private VoiceoverRef _currentVoiceover = null;

		/// <summary>
		/// MinValue lets the first line play at once.
		/// </summary>
		private float _nextAckAvailableTime = float.MinValue;

		public void Reset()
		{
			_currentVoiceover = null;
		}
		
		public void InitForSkin(PlayerBodySkinRef skinRef)
		{
			Init(skinRef.voiceover);
		}

		public void Init(VoiceoverRef voiceover)
		{
			_currentVoiceover = voiceover;
		}

		public void HandlePlacement(VoiceoverPlacementType placementType, float overrideProbability = -1)
		{
			if (Time.realtimeSinceStartup > _nextAckAvailableTime)
			{
				VoiceoverAckRef ackRef = GetAckRef(placementType);
				var soundId = SelectSound(ackRef, overrideProbability);
				if (ackRef != null && !string.IsNullOrEmpty(soundId))
				{
					// The cooldown starts only when a sound was actually chosen, so a failed roll
					// never blocks later lines.
					_nextAckAvailableTime = Time.realtimeSinceStartup + ackRef.systemTimeout;
					PlaySound(soundId);
				}
			}
		}

		private VoiceoverAckRef GetAckRef(VoiceoverPlacementType type)
		{
			if (_currentVoiceover == null)
			{
				return null;
			}

			VoiceoverAckRef ack = null;
			if (_currentVoiceover.acksMap.TryGetValue(type, out ack))
			{
				return ack;
			}
			return null;
		}

		private string SelectSound(VoiceoverAckRef ack, float overrideProbability)
		{
			var rnd = Random.value;
			// A positive overrideProbability replaces the entry's own. With a probability of 0.3,
			// a roll of 0.25 plays and a roll of 0.4 does not.
			if (ack != null && (rnd <= (overrideProbability > 0f ? overrideProbability : ack.probability)))
			{
				var soundIndex = Random.Range(0, ack.soundIds.Count);
				return ack.soundIds[soundIndex];
			}
			return null;
		}

		private void PlaySound(string soundId)
		{
			if (string.IsNullOrEmpty(soundId))
			{
				return;
			}

			if (SoundManager.Instance == null)
			{
				return;
			}

			using (var sfx = SoundManager.Instance.GetEffect(soundId))
			{
                sfx.Play();
			}
		}
	}
}
