/*
 * Holds achievement progress entries in a serializable list. There is one entry per type as long
 * as entries are added through GetOrCreateProgress, which reuses the first entry whose Type()
 * matches before creating a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public class AchievementsData
	{
		[SerializeField]
		private List<AchievementProgress> _achievements = new List<AchievementProgress>();

		public AchievementProgress GetProgress(AchievementType achievementType)
		{
			// Returns null when no entry has this type.
			return _achievements.Find((AchievementProgress p) => p.Type() == achievementType);
		}

		public AchievementProgress GetOrCreateProgress(AchievementType achievementType)
		{
			AchievementProgress achievementProgress = GetProgress(achievementType);
			if (achievementProgress == null)
			{
				achievementProgress = AchievementProgress.Create(achievementType);
				_achievements.Add(achievementProgress);
			}
			return achievementProgress;
		}

		public void ResetAll()
		{
			_achievements.Clear();
		}
	}
}
