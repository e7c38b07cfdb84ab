using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Events of the clan war replay TV: a log entry clicked, the replay opened and closed.
    /// </summary>
    public class CKTVAnalytics
    {
        public void AW__TV_CLICK(ClanWarBattleLogEntry entry)
        {
            LogEvent("TV_CLICK", entry, null, null);
        }

        public void AW__TV_OPEN(ClanWarBattleLogEntry entry, string fieldId)
        {
            LogEvent("TV_OPEN", entry, fieldId, null);
        }

        /// <summary>
        /// watched is the share of the replay's steps that were seen, from 0 to 1.
        /// </summary>
        public void AW__TV_CLOSE(ClanWarBattleLogEntry entry, string fieldId, float watched)
        {
            LogEvent("TV_CLOSE", entry, fieldId, UnityEngine.Mathf.RoundToInt(watched * 100));
        }

        private void LogEvent(string name, ClanWarBattleLogEntry entry, string fieldId, int? value)
        {
            var data = new Dictionary<string, string>();
            data.Add("enemy_clan", entry == null ? string.Empty : entry.enemyClanId);
            data.Add("attacker", entry != null && entry.isAttacker ? "1" : "0");
            data.Add("field", fieldId ?? string.Empty);
            Env.gameAnalytics.LogEvent("AW", name, string.Empty, name, value, null,
                Services.GameAnalytics.Merge(Analytics.Data.GetDataGroupAW(), Analytics.Data.GetDataGroupNAV(), data));
        }
    }
}
