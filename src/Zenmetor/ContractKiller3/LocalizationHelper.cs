/*
 * Extension methods that map an ObjectiveType to localized text for the pause screen, the result,
 * the failed result, the mission start and two briefing lines. One more method returns an
 * objective-independent endless-mode string. Each mapping is a switch over the same nine objective
 * types, passing a fixed id to Strings.GetString. Any value not listed falls to the literal
 * "LOCALIZATION ERROR". A new objective type therefore needs a case in all six switches.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public static class LocalizationHelper
	{
		/// <summary>
		/// Pause text, with ids of the form LID_OBJECTIVE_PAUSE_ plus the objective suffix. For
		/// example, KillAll gives LID_OBJECTIVE_PAUSE_KILL_ALL, and StealthSneak uses the shorter
		/// suffix STEALTH.
		/// </summary>
		public static string ToLocalizedStringPauseMessage(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_STEALTH");
				default:
					// The fallback is returned as is, not passed through Strings, so it reads the
					// same in every language.
					return "LOCALIZATION ERROR";
			}
		}

		/// <summary>
		/// Result text, with ids of the form LID_OBJECTIVE_RESULT_ plus the suffix. The failed
		/// variant below inserts FAILED_ after RESULT_, so both switches must be kept in step.
		/// </summary>
		public static string ToLocalizedStringResultMessage(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_RESULT_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_RESULT_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_RESULT_STEALTH");
				default:
					return "LOCALIZATION ERROR";
			}
		}

		/// <summary>
		/// For example, PlantBomb gives LID_OBJECTIVE_RESULT_FAILED_PLANT_BOMB. Unmapped types
		/// return the same fallback as the other methods.
		/// </summary>
		public static string ToLocalizedStringResultFailedMessage(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_RESULT_FAILED_STEALTH");
				default:
					return "LOCALIZATION ERROR";
			}
		}

		/// <summary>
		/// Not an extension method and takes no objective, because endless mode shows one text
		/// whatever the objective.
		/// </summary>
		public static string ToLocalizedStringEndlessModeMessage()
		{
			return Strings.GetString("LID_OBJECTIVE_ENDLESS_MODE");
		}

		/// <summary>
		/// Start text, with ids of the form LID_OBJECTIVE_START_ plus the suffix, except for
		/// StealthSneak.
		/// </summary>
		public static string ToLocalizedStringStartMessage(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_START_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_START_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					// StealthSneak does not follow the pattern: its id has no START_ segment and
					// keeps the full STEALTH_SNEAK suffix, so a rename of localization entries
					// must keep this exact id.
					return Strings.GetString("LID_OBJECTIVE_STEALTH_SNEAK");
				default:
					return "LOCALIZATION ERROR";
			}
		}

		/// <summary>
		/// First briefing line, with ids of the form LID_OBJECTIVE_BRIEFING_1_ plus the suffix. It
		/// pairs with ToLocalizedStringBriefing2, whose ids differ only in the digit.
		/// </summary>
		public static string ToLocalizedStringBriefing1(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_STEALTH");
				default:
					return "LOCALIZATION ERROR";
			}
		}

		/// <summary>
		/// Second briefing line, with the same case list as the first. An objective added to only
		/// one of the two would show real text on one line and the fallback string on the other.
		/// </summary>
		public static string ToLocalizedStringBriefing2(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_STEALTH");
				default:
					return "LOCALIZATION ERROR";
			}
		}
	}
}
