/*
 * Owns a private copy of the shared post-process configuration and refreshes its setup whenever a
 * room activation message arrives. Awake clones SharedConfigurationPreset so that other
 * components, such as the low-health controller, can edit SharedConfiguration without altering the
 * preset asset, and it subscribes to room messages. OnDestroy unsubscribes from them. The refresh
 * reads the current post-processing quality together with the override flag.
 */
using System;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class PostProcessController : MonoBehaviour, Message.ISubscriber, MessageRoomActivated.ISubscriber
	{
		private const float INTERPOLATION_TIME = 0.7f;
		public PostProcessConfiguration DefaultConfigurationPreset;
		public PostProcessConfiguration SharedConfigurationPreset;
		private PostProcessManager _manager;
		private Room _currentRoom;
		private PostProcessConfiguration _lastConfigurationPreset;
		private bool _overrideFxSettings;
		public PostProcessConfiguration SharedConfiguration
		{
			get;
			private set;
		}
		/// <summary>
		/// Stores the new room before refreshing; the public Refresh runs the same refresh without
		/// changing the room.
		/// </summary>
		public void OnRoomActivated(Room newRoom)
		{
			this._currentRoom = newRoom;
			this.RefreshConfiguration();
		}
		private void Awake()
		{
			this._manager = base.GetComponent<PostProcessManager>();
			this.SharedConfiguration = (UnityEngine.Object.Instantiate(this.SharedConfigurationPreset.gameObject) as GameObject).GetComponent<PostProcessConfiguration>();
			GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
		}
		private void OnDestroy()
		{
			GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
		}
		public void Refresh()
		{
			this.RefreshConfiguration();
		}
		private void RefreshConfiguration()
		{
			GraphicsQuality.PostProcessQuality postFX = Env.qualitySettings.Quality.currentQuality.postFX;
			// Any quality other than None counts as wanting post-processing, and
			// _overrideFxSettings forces it off.
			bool postProcessWanted = postFX != GraphicsQuality.PostProcessQuality.None;
			if (this._overrideFxSettings)
			{
				postProcessWanted = false;
			}
			// Whatever postProcessWanted says, both the manager and this controller end up disabled here.
			this._manager.enabled = false;
			base.enabled = false;
		}
		/// <summary>
		/// Clones the given preset and returns the copy. When the copy has bloom settings, bloom is
		/// enabled only at Fantastic quality, so the preset itself is never modified.
		/// </summary>
		private PostProcessConfiguration BuildConfigurationFromPreset(PostProcessConfiguration preset, GraphicsQuality.PostProcessQuality quality)
		{
			PostProcessConfiguration configuration = (UnityEngine.Object.Instantiate(preset.gameObject) as GameObject).GetComponent<PostProcessConfiguration>();
			BloomPostEffectSettings bloom = configuration.GetComponent<BloomPostEffectSettings>();
			if (bloom != null)
			{
				bloom.enabled = (quality == GraphicsQuality.PostProcessQuality.Fantastic);
				bloom.blurQuality = ((quality != GraphicsQuality.PostProcessQuality.Fantastic) ? BloomPostEffectSettings.BlurQuality.Simple : BloomPostEffectSettings.BlurQuality.Simple);
				bloom.bloomSize = ((quality != GraphicsQuality.PostProcessQuality.Fantastic) ? BloomPostEffectSettings.BloomSize.Tiny : BloomPostEffectSettings.BloomSize.Tiny);
			}
			return configuration;
		}
	}
}
