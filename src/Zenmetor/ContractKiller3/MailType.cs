using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mail subjects that the landing screen asks the mail service for and counts as unread logs.
	/// </summary>
	public static class MailType
	{
		public const string Defense = Consts.DEFENSE_MAIL_SUBJECT;
		public const string DefenseBrag = Consts.DEFENSE_BRAG_MAIL_SUBJECT;
		public const string Challenge_Defender = Consts.CHALLENGE_DEFENDER_MAIL_SUBJECT;
		public const string ChallengeDefenseBrag = Consts.CHALLENGE_DEFENSE_BRAG_MAIL_SUBJECT;
		public const string ClanWars_Attacker = Consts.CLAN_WARS_ATTACKER_MAIL_SUBJECT;
		public const string ClanWars_Defender = Consts.CLAN_WARS_DEFENDER_MAIL_SUBJECT;
	}
}
