/*
 * Keeps achievement progress in PlayerPrefs as JSON under a single key. The data loads lazily on
 * first use, and every Store or Reset writes the whole object back immediately. Load and save
 * errors are reported to Crittercism and swallowed.
 */
using System;
using Zenmetor.JSON;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsModel_PlayerPrefs : IAchievementsModel
	{
		private const string KEY = "AchievementsModel_PlayerPrefs";
		private AchievementsData _data;

		public AchievementsModel_PlayerPrefs()
		{
			_data = null;
		}

		public void Store(AchievementType type, string data)
		{
			AchievementProgress orCreateProgress = GetAchievementsData().GetOrCreateProgress(type);
			// Saved after each update, so every stored event is persisted at once rather than
			// batched.
			orCreateProgress.Update(data);
			SaveAchievementsData();
		}

		public AchievementProgress GetProgress(AchievementType type)
		{
			return GetAchievementsData().GetProgress(type);
		}

		public void Reset()
		{
			// Drops all entries and persists the empty object immediately.
			_data = new AchievementsData();
			SaveAchievementsData();
		}

		private AchievementsData GetAchievementsData()
		{
			if (_data == null)
			{
				// A missing key and a value that fails to decode both give null, so fresh empty
				// data replaces, and overwrites, whatever was stored.
				_data = LoadDataFromPlayerPrefs("AchievementsModel_PlayerPrefs");
				if (_data == null)
				{
					_data = new AchievementsData();
					SaveAchievementsData();
				}
			}
			return _data;
		}

		private void SaveAchievementsData()
		{
			SaveDataToPlayerPrefs(_data, "AchievementsModel_PlayerPrefs");
		}

		private static AchievementsData LoadDataFromPlayerPrefs(string key)
		{
			AchievementsData result = null;
			try
			{
				if (PlayerPrefs.HasKey(key))
				{
					string json = PlayerPrefs.GetString(key);
					result = JSONCodec.Decode<AchievementsData>(json, "Zenmetor.ContractKiller3.");
				}
			}
			catch (Exception exception)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(exception);
			}
			return result;
		}

		private void SaveDataToPlayerPrefs(AchievementsData data, string key)
		{
			try
			{
				string json = JSONCodec.Encode(data, true);
				PlayerPrefs.SetString(key, json);
			}
			catch (Exception exception)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(exception);
			}
		}
	}
}
