/*
 * Binds the settings selectors to one GameSettingsData object. Init sets each selector from the
 * current values. Each settings handler updates the object, applies it through Env.play and the
 * rules, and marks it changed. When the component is disabled, a changed object is saved once
 * through SetGameSettings. HC confirm and challenge notifications go through their own Env.play
 * setters and never set the changed flag.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ZenmetorAnalytic;
using Zenmetor.ZenmetorAnalytic.Facebook;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class SettingsSelectors : ModalDialogContent
	{
		public UISelector Sound = null;
		public UISelector Music = null;
		public UISelector Sensitivity = null;
		public UISelector Notifications = null;
		public UISelector Bragging = null;
		public UISelector ChallengeNotifications = null;
		public UISelector HcConfirm = null;

		/// <summary>
		/// Shared reference that the handlers mutate in place; it is saved on disable only when
		/// _changed is set.
		/// </summary>
		GameSettingsData _settings = null;
		bool _changed = false;

		/// <summary>
		/// Saves on disable, then clears the flag so a later disable without edits does not save
		/// again.
		/// </summary>
		private void OnDisable()
		{
			if (_changed)
			{
				Env.play.SetGameSettings(_settings);
			}
			_changed = false;
		}

		/// <summary>
		/// Booleans map to selector index 1 or 0, while sensitivity passes its level unchanged.
		/// Optional selectors are null-checked.
		/// </summary>
		public void Init(GameSettingsData settings)
		{
			_settings = settings;
			Sound.Init(_settings.SoundsEnabled ? 1 : 0, OnSoundSelected);
			Music.Init(_settings.MusicEnabled ? 1 : 0, OnMusicSelected);
			Sensitivity.Init(_settings.SensivityLevel, OnSensitivitySelected);
			if(Notifications != null)
				{Notifications.Init(_settings.NotificationsEnabled ? 1 : 0, OnNotificationsSelected);}
			if(Bragging != null)
			{
				Bragging.Init(_settings.BraggingEnabled ? 1 : 0, OnBraggingSelected);
			}
			if (ChallengeNotifications != null)
			{
				ChallengeNotifications.Init(Env.play.IsChallengeNotificationsEnabled() ? 1 : 0, OnChallengeNotificationSelected);
			}

			if(HcConfirm != null)
			{
				// The selector is shown only when the reference flag is true; a missing flag
				// counts as false.
				bool confirmEnabled = (Env.play.reference.GetBoolOrDefault("hc_confirm_enabled",false));	// where we can turn it off
				HcConfirm.gameObject.SetActive(confirmEnabled);
				if(confirmEnabled)
				{
					HcConfirm.Init(Env.play.GetHcConfirm() ? 1 : 0, OnConfirmSelected);
				}
			}
			// Cleared last so the dialog starts out unchanged after Init.
			_changed = false;
		}

		public void OnConfirmSelected(int val)
		{
			Env.play.SetHcConfirm( val == 1 );
			Env.play.ApplyGameSettings(_settings );		// update UI to match Play
		}

		public void OnSoundSelected(int val)
		{
			_settings.SoundsEnabled = (val == 1);
			Env.play.ApplyGameSettings(_settings);
			Env.play.rules.SetGameSettings(_settings.MusicEnabled, _settings.SoundsEnabled, _settings.SensivityLevel, _settings.NotificationsEnabled, _settings.BraggingEnabled);
			_changed = true;
		}

		public void OnMusicSelected(int val)
		{
			 _settings.MusicEnabled = (val == 1);
			Env.play.ApplyGameSettings(_settings);
			Env.play.rules.SetGameSettings(_settings.MusicEnabled, _settings.SoundsEnabled, _settings.SensivityLevel, _settings.NotificationsEnabled, _settings.BraggingEnabled);
			_changed = true;
		}

		public void OnSensitivitySelected(int val)
		{
			_settings.SensivityLevel = val;
			Env.play.ApplyGameSettings(_settings);
			Env.play.rules.SetGameSettings(_settings.MusicEnabled, _settings.SoundsEnabled, _settings.SensivityLevel, _settings.NotificationsEnabled, _settings.BraggingEnabled);
			_changed = true;
		}

		public void OnNotificationsSelected(int val)
		{
			_settings.NotificationsEnabled = (val == 1);
			// Turning notifications on also sets the global notifications flag; turning them off
			// leaves it as it is.
			if (_settings.NotificationsEnabled && !Env.notifications.anyNotificationsEnabled)
			{
				Env.notifications.anyNotificationsEnabled = true;
			}
			Env.play.ApplyGameSettings(_settings);
			Env.play.rules.SetGameSettings(_settings.MusicEnabled, _settings.SoundsEnabled, _settings.SensivityLevel, _settings.NotificationsEnabled, _settings.BraggingEnabled);
			_changed = true;

		}

		public void OnBraggingSelected(int val)
		{
			_settings.BraggingEnabled = (val == 1);
			Env.play.ApplyGameSettings(_settings);
			Env.play.rules.SetGameSettings(_settings.MusicEnabled, _settings.SoundsEnabled, _settings.SensivityLevel, _settings.NotificationsEnabled, _settings.BraggingEnabled);
			_changed = true;

		}

		/// <summary>
		/// Stored directly through Env.play; it touches neither _settings nor the changed flag.
		/// </summary>
		public void OnChallengeNotificationSelected(int val)
		{
			Env.play.SetChallengeNotifications(val == 1);
		}
	}
}
