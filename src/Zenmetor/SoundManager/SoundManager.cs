/*
 * Keeps one lazily created instance. Each GetEffect or GetEffectInstance call builds a new Effect,
 * which loads its clip once and registers itself in _effects. An Effect creates its own "Sound"
 * object with an AudioSource, parented under a shared root that survives scene loads, only when it
 * is first played or positioned. Group volumes are clamped and pushed to every live source.
 * Pausing a group stops its effects and blocks Play until that group is resumed, and Dispose
 * destroys an effect's object and removes it from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// Plays the game's sounds by id: the clip of that name under Resources/Sounds, on an audio
	/// source of its own. Ids that end in "music" (or start with "music_") are music, the others
	/// effects; each group has its volume and can be paused (faded out) and resumed.
	/// </summary>
	public class SoundManager
	{
		const string CLIPS_PATH = "Sounds/";

		static SoundManager _instance;

		public static SoundManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new SoundManager();
				return _instance;
			}
		}

		public float VolumeMusic
		{
			get { return _volumeMusic; }
			// Mathf.Clamp01 keeps the value in 0..1, so 1.4 becomes 1 and -0.2 becomes 0. The new
			// volume then goes to every source that already exists.
			set { _volumeMusic = Mathf.Clamp01(value); UpdateVolumes(); }
		}

		public float VolumeSounds
		{
			get { return _volumeSounds; }
			set { _volumeSounds = Mathf.Clamp01(value); UpdateVolumes(); }
		}

		float _volumeMusic = 1f;
		float _volumeSounds = 1f;
		/// <summary>
		/// Holds the groups currently paused as bit flags. Play checks it on every call.
		/// </summary>
		AudioType _paused = AudioType.None;
		GameObject _root;
		/// <summary>
		/// Holds every effect created and not yet disposed. Volume updates, pauses and Dispose all
		/// work on this list.
		/// </summary>
		readonly List<Effect> _effects = new List<Effect>();

		/// <summary>
		/// Returns a new Effect on every call; effects are not shared per id.
		/// </summary>
		public ISoundEffect GetEffect(string soundId)
		{
			return CreateEffect(soundId);
		}

		public ISoundEffectInstance GetEffectInstance(string soundId)
		{
			return CreateEffect(soundId);
		}

		/// <summary>
		/// The sounds of the given groups go silent; what plays of them is stopped.
		/// </summary>
		public void PauseSoundSystem(float fadeTime, AudioType types)
		{
			// Paused groups accumulate, so pausing Music and then Sfx leaves both paused.
			_paused |= types;
			foreach (var effect in _effects.ToArray())
			{
				// Only effects of the paused groups are stopped. Their sources stay in place, and
				// a later Play after resuming uses them again.
				if ((effect.type & types) != 0)
					effect.Stop();
			}
		}

		public void ResumeSoundSystem(float fadeTime, AudioType types)
		{
			// Clears only the given bits. Sounds stopped by the pause are not restarted.
			_paused &= ~types;
		}

		static AudioType TypeOf(string soundId)
		{
			// The id is lowercased before matching, so "BattleMusic" and "MUSIC_intro" are music.
			// "musical" is an effect, since it neither ends in "music" nor starts with "music_".
			var id = soundId.ToLowerInvariant();
			return id.EndsWith("music") || id.StartsWith("music_") ? AudioType.Music : AudioType.Sfx;
		}

		float VolumeOf(AudioType type)
		{
			// Any type other than exactly Music takes the sound-effect volume.
			return type == AudioType.Music ? _volumeMusic : _volumeSounds;
		}

		void UpdateVolumes()
		{
			foreach (var effect in _effects)
				effect.UpdateVolume();
		}

		Effect CreateEffect(string soundId)
		{
			// The root is created once and kept across scene loads, and every source object is
			// parented under it. This has to happen before any Effect can call Source().
			if (_root == null)
			{
				_root = new GameObject("SoundManager");
				Object.DontDestroyOnLoad(_root);
			}
			// A null id becomes empty because TypeOf would throw on null.
			var effect = new Effect(this, soundId ?? string.Empty);
			_effects.Add(effect);
			return effect;
		}

		class Effect : ISoundEffect, ISoundEffectInstance
		{
			public readonly AudioType type;

			readonly SoundManager _manager;
			readonly string _soundId;
			readonly AudioClip _clip;
			GameObject _object;
			AudioSource _source;

			public Effect(SoundManager manager, string soundId)
			{
				_manager = manager;
				_soundId = soundId;
				type = TypeOf(soundId);
				// The cast yields null when no asset is found or the asset is not a clip. Play
				// then returns without doing anything.
				_clip = Resources.Load(CLIPS_PATH + soundId) as AudioClip;
			}

			public Vector3 position
			{
				// Reports zero until the effect has a source object.
				get { return _object != null ? _object.transform.position : Vector3.zero; }
				// Setting a position creates the source object if it does not exist yet.
				set { Source().transform.position = value; }
			}

			public void Play()
			{
				// The bitwise test matches when this effect's group is among the paused flags.
				if ((_manager._paused & type) != 0 || _clip == null)
					return;
				var source = Source();
				source.clip = _clip;
				// The volume is read again on each play, so the current group volume always
				// applies.
				source.volume = _manager.VolumeOf(type);
				source.Play();
			}

			public void Play(Vector3 at)
			{
				position = at;
				Play();
			}

			public ISoundEffectInstance SpawnInstance()
			{
				// Returns a separate registered effect with the same id, so it can play alongside
				// this one.
				return _manager.CreateEffect(_soundId);
			}

			public void Stop()
			{
				if (_source != null)
					_source.Stop();
			}

			public void UpdateVolume()
			{
				if (_source != null)
					_source.volume = _manager.VolumeOf(type);
			}

			public void Dispose()
			{
				// Stops the sound first, then destroys the object and clears both references.
				// Removing the effect from the list means later pauses and volume changes skip it.
				// A disposed effect that is played again builds a new, unregistered source.
				Stop();
				if (_object != null)
					Object.Destroy(_object);
				_object = null;
				_source = null;
				_manager._effects.Remove(this);
			}

			AudioSource Source()
			{
				// The source is built once and reused on every later play.
				if (_source == null)
				{
					_object = new GameObject("Sound");
					_object.transform.parent = _manager._root.transform;
					_source = _object.AddComponent<AudioSource>();
				}
				return _source;
			}
		}
	}
}
