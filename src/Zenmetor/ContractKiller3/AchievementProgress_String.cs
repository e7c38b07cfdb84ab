/*
 * Records achievement progress as a set of distinct strings, kept in one serialized field joined
 * by ", ". A lazily rebuilt list cache serves lookups, and a parameter counts as 100 percent once
 * its string has been recorded.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public class AchievementProgress_String : AchievementProgress
	{
		public string _strings;
		private const string SEPARATOR = ", ";
		private List<string> _cachedElements;
		private bool _cacheValid;

		public override void Update(string data)
		{
			// The first value is stored as is, and later ones are appended only if new, so "a",
			// "b", "a" yields "a, b". Each change marks the cache as stale.
			if (_strings == null)
			{
				_strings = data;
				_cacheValid = false;
			}
			else if (!ElementExist(data))
			{
				_strings = _strings + SEPARATOR + data;
				_cacheValid = false;
			}
		}

		public override float GetPercentage(string achievementParameter)
		{
			return !ElementExist(achievementParameter) ? 0f : 100f;
		}

		private bool ElementExist(string element)
		{
			return GetElements().Contains(element);
		}

		private List<string> GetElements()
		{
			// Splitting uses the same separator as Update, so the rebuilt list holds the values
			// that were added.
			if (!_cacheValid)
			{
				string[] collection = _strings.Split(new string[1] { SEPARATOR }, StringSplitOptions.None);
				_cachedElements = new List<string>(collection);
				_cacheValid = true;
			}
			return _cachedElements;
		}

		private class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Achievements.AchievementProgress_String");
			}
		}
	}
}
