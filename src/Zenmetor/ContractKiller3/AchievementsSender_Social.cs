/*
 * Sends achievement progress through Unity's Social API and Game Center. Authenticate keeps the
 * two callbacks until the platform answers, enables the completion banner and starts sign-in.
 * OnAuthenticated runs the matching callback once and then clears both. ReportProgress sends only
 * while the local user is authenticated and otherwise drops the report.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsSender_Social : IAchievementsSender
	{
		private class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Achievements.AchievementsSender_Social");
			}
		}

		private Action _onAuthenticationSuccess;
		private Action _onAuthenticationFail;

		public void Authenticate(Action onSuccess, Action onFail)
		{
			// A second call before the first answer replaces these callbacks, so only the latest
			// pair is run.
			_onAuthenticationSuccess = onSuccess;
			_onAuthenticationFail = onFail;
			GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
			Social.localUser.Authenticate(OnAuthenticated);
		}

		public bool IsAuthenticated
		{
			get
			{
				return Social.localUser.authenticated;
			}
		}

		public ILocalUser user
		{
			get
			{
				return Social.localUser;
			}
		}

		public void ReportProgress(AchievementRef achievementRef, float percentage)
		{
			if (Social.localUser.authenticated)
			{
				Social.ReportProgress(achievementRef.lid, percentage, OnAchievementProgressSent);
			}
		}

		public void Reset()
		{
			// Clears all Game Center achievements for the player, with no completion callback.
			GameCenterPlatform.ResetAllAchievements(null);
		}

		public void Show()
		{
			Social.ShowAchievementsUI();
		}

		private void OnAchievementProgressSent(bool succeeded)
		{
			if (succeeded)
			{
			}
		}

		private void OnAuthenticated(bool succeeded)
		{
			if (succeeded)
			{
				if (_onAuthenticationSuccess != null)
				{
					_onAuthenticationSuccess();
				}
			}
			else if (_onAuthenticationFail != null)
			{
				_onAuthenticationFail();
			}
			_onAuthenticationSuccess = null;
			_onAuthenticationFail = null;
		}
	}
}
