/*
 * Sender that never authenticates: Authenticate runs only the failure callback, IsAuthenticated is
 * false and user is null. Reporting, reset and show do nothing.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsSender_Editor : IAchievementsSender
	{
		public void Authenticate(Action onSuccess, Action onFail)
		{
			if (onFail != null)
			{
				onFail();
			}
		}

		public bool IsAuthenticated
		{
			get
			{
				return false;
			}
		}

		public ILocalUser user
		{
			get
			{
				return null;
			}
		}

		public void ReportProgress(AchievementRef achievementRef, float percentage)
		{
		}

		public void Reset()
		{
		}

		public void Show()
		{
		}
	}
}
