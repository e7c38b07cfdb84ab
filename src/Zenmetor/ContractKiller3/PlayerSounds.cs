using System.Collections.Generic;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's own sounds (steps, cover, zoom, weapon swap), one instance each, so a sound
	/// that is played again starts over and can be stopped.
	/// </summary>
	public class PlayerSounds
	{
		public enum Sound
		{
			Step,
			SitDown,
			StandUp,
			Swap,
			UseMedkit,
			ZoomIn,
			ZoomOut,
			ZoomSlide,
		}

		static readonly Dictionary<Sound, string> SOUND_IDS = new Dictionary<Sound, string>
		{
			{ Sound.Step, "player_step" },
			{ Sound.SitDown, "player_sit_down" },
			{ Sound.StandUp, "player_stand_up" },
			{ Sound.Swap, "player_swap" },
			{ Sound.UseMedkit, "player_use_medkit" },
			{ Sound.ZoomIn, "player_zoom_in" },
			{ Sound.ZoomOut, "player_zoom_out" },
			{ Sound.ZoomSlide, "player_zoom_slide" },
		};

		readonly Dictionary<Sound, ISoundEffectInstance> _instances = new Dictionary<Sound, ISoundEffectInstance>();

		/// <summary>
		/// Fetches every sound at once, so the first play does not load anything.
		/// </summary>
		public void Init()
		{
			foreach (var sound in SOUND_IDS.Keys)
				GetInstance(sound);
		}

		/// <summary>
		/// Stops and lets go of every sound; Play fetches them again after this.
		/// </summary>
		public void Release()
		{
			foreach (var instance in _instances.Values)
			{
				instance.Stop();
				instance.Dispose();
			}
			_instances.Clear();
		}

		public void Play(Sound sound)
		{
			var instance = GetInstance(sound);
			instance.Stop();
			instance.Play();
		}

		public void Stop(Sound sound)
		{
			ISoundEffectInstance instance;
			if (_instances.TryGetValue(sound, out instance))
				instance.Stop();
		}

		ISoundEffectInstance GetInstance(Sound sound)
		{
			ISoundEffectInstance instance;
			if (!_instances.TryGetValue(sound, out instance))
			{
				instance = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(SOUND_IDS[sound]);
				_instances.Add(sound, instance);
			}
			return instance;
		}
	}
}
