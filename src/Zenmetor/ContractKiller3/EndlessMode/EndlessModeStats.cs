/*
 * Holds per-run counts and points for endless-mode special kills and the combo, keyed by stat
 * type. Entries are created at zero on first access, so reads never return null and ResetStats
 * just clears the dictionary. IncreaseStat bumps the count and adds points, while
 * IncreasePointsStat adds points only.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.EndlessMode {
	public class EndlessModeStats {
		public enum StatType {
			Headshot,
			Knife,
			Grenade,
			Combo,
		}

		public class EndlessModeStat {
			//--- publics
			public StatType type;
			public int count;
			public int points;
			
			public EndlessModeStat(StatType stat) {
				type = stat;
				count = 0;
				points = 0;
			}
		}
		
		private Dictionary<StatType, EndlessModeStat> _stats = new Dictionary<StatType, EndlessModeStat>();
		
		public EndlessModeStats () {
			
		}

		public void IncreaseStat(StatType statType, int points) {
			EndlessModeStat stat = GetStat(statType);
			stat.count++;
			stat.points += points;
		}
		
		public void IncreasePointsStat(StatType statType, int points) {
			EndlessModeStat stat = GetStat(statType);
			stat.points += points;
		}

		/// <summary>
		/// Reading a stat also creates its entry when absent.
		/// </summary>
		public EndlessModeStat GetStats(StatType statType) {
			return GetStat(statType);
		}

		public void ResetStats() {
			_stats.Clear();
		}
		
		private EndlessModeStat GetStat(StatType statType) {
			EndlessModeStat result = null;
			if (!_stats.TryGetValue(statType, out result)) {
				result = (new EndlessModeStat(statType));
				_stats.Add(statType, result);
			}
			return result;
		}
	}
}
