/*
 * Logs the player's clan events to game analytics under the SOC category. Each public method
 * passes a fixed event name, and promotion and demotion also pass the rank's enum name. LogEvent
 * sends the name in two slots and attaches the merged SOC and NAV data groups.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Events of the player's clan life: joining, leaving, creating, invitations, applications and ranks.
    /// </summary>
    public class ClanAnalytics
    {
        public void ClanCreated() { LogEvent("CLAN_CREATED", string.Empty); }

        public void JoinedClan() { LogEvent("CLAN_JOINED", string.Empty); }

        public void LeavedClan() { LogEvent("CLAN_LEFT", string.Empty); }

        public void ApplicationToClanSent() { LogEvent("CLAN_APPLICATION_SENT", string.Empty); }

        public void ApplicationDeclined() { LogEvent("CLAN_APPLICATION_DECLINED", string.Empty); }

        public void InvitationToClanSent() { LogEvent("CLAN_INVITATION_SENT", string.Empty); }

        public void InviteDeclined() { LogEvent("CLAN_INVITATION_DECLINED", string.Empty); }

        public void MemberKickedOut() { LogEvent("CLAN_MEMBER_KICKED", string.Empty); }

        /// <summary>
        /// rank.ToString() gives the enum member's name.
        /// </summary>
        public void Promoted(ClanMemberState.Rank rank) { LogEvent("CLAN_MEMBER_PROMOTED", rank.ToString()); }

        public void Demoted(ClanMemberState.Rank rank) { LogEvent("CLAN_MEMBER_DEMOTED", rank.ToString()); }

        /// <summary>
        /// st3 carries the rank name, or an empty string for events without one.
        /// </summary>
        private void LogEvent(string name, string st3)
        {
            Env.gameAnalytics.LogEvent("SOC", name, st3, name, null, null,
                Services.GameAnalytics.Merge(Analytics.Data.GetDataGroupSOC(), Analytics.Data.GetDataGroupNAV()));
        }
    }
}
