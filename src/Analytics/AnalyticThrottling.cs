/*
 * Decides per install whether analytics events are suppressed, based on A/B-testing values. Init
 * reads a throttling percentage and two lists of group and event names from the supplied
 * dictionary. It compares the percentage with the random id in ABTesting.parameters and stores one
 * flag plus the lists, and CanSendEvent answers every event from that state. Restart only clears
 * wasInited, so the previous flag and lists keep filtering until Init runs again.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.ABTesting;
using Zenmetor.ContractKiller3;
using Zenmetor.Crittercism;
using System;

namespace Analytics
{
	public class AnalyticThrottling
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.GameAnalytic.Throttling");
			}
		}

		private const string ANALYTICS_THROTTLING_KEY = "AnalyticsThrottlingPercentage";
		private const string ANALYTICS_THROTTLED_GROUPS_KEY = "AnalyticsThrottledGroups";
		private const string ANALYTICS_THROTTLED_EVENTS_KEY = "AnalyticsThrottledEvents";

		private bool _blockByThrottlingEnabled;

		private List<string> _trottledGroups = new List<string>();
		private List<string> _trottledEvents = new List<string>();

		public bool wasInited { get; private set; }

		public void Init(Dictionary<string, string> abTesting)
		{
			var throttlingPercentage = GetThrottlingFromABTesting(abTesting);
			var randomId = (int)ABTesting.parameters["__RandomId"];
			_trottledGroups = GetThrottledGroupsListFromABTesting(abTesting);
			_trottledEvents = GetThrottledEventsListFromABTesting(abTesting);
			// Blocking turns on only when this install's random id is below the percentage and at
			// least one list has entries. With percentage 25, an id of 10 enables it and 30 does
			// not; a missing percentage gives 0 and never enables it for a non-negative id.
			_blockByThrottlingEnabled = randomId < throttlingPercentage && (_trottledGroups.Count != 0 || _trottledEvents.Count != 0);
			wasInited = true;
		}

		public bool CanSendEvent(string eventGroup, string eventName)
		{
			if (!_blockByThrottlingEnabled)
				return true;
			// An event passes when neither its group nor its name is listed. Matching is exact and
			// case-sensitive, since List.Contains compares strings ordinally.
			return !_trottledGroups.Contains(eventGroup) && !_trottledEvents.Contains(eventName);
		}
		public void Restart()
		{
			wasInited = false;
		}
		private int GetThrottlingFromABTesting(Dictionary<string, string> abTesting)
		{
			string value;
			// A missing key leaves value null, so int.Parse throws ArgumentNullException, which is
			// ignored and gives 0. Non-numeric text is reported to Crittercism and also gives 0.
			abTesting.TryGetValue(ANALYTICS_THROTTLING_KEY, out value);
			int percent = 0;
			try
			{
				percent = int.Parse(value);
			}
			catch (ArgumentNullException)
			{
			}
			catch (FormatException e)
			{
				Crittercism.LogHandledException(e);
			}

			return percent;
		}

		private static List<string> GetThrottledGroupsListFromABTesting(Dictionary<string, string> abTesting)
		{
			string value;
			abTesting.TryGetValue(ANALYTICS_THROTTLED_GROUPS_KEY, out value);
			var list = new List<string>();
			// An absent or empty value yields an empty list; when both lists are empty, Init keeps
			// blocking off.
			if (!string.IsNullOrEmpty(value))
			{
				list = Utils.DefaultSplit(value).ToList();
			}
			return list;
		}

		private static List<string> GetThrottledEventsListFromABTesting(Dictionary<string, string> abTesting)
		{
			string value;
			abTesting.TryGetValue(ANALYTICS_THROTTLED_EVENTS_KEY, out value);
			var list = new List<string>();
			if (!string.IsNullOrEmpty(value))
			{
				list = Utils.DefaultSplit(value).ToList();
			}
			return list;
		}
	}
}
