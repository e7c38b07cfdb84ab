/*
 * Reads the elite mode tutorial settings once, from the game reference and the player's saved
 * state. They include the kill switch, mission and chapter refs, the weapon used in the evolution
 * part, and localized dialog texts. Steps and the start condition share one instance. Only
 * isOldPlayer can change afterwards, through UpdatePlayerOldiness.
 */
using System.Text;
using Zenmetor.StringInterning;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EliteModeTutorialConsts
	{
		public const string canEvoluteTextId = "LID_EVOLUTION_TUTORIAL_EVOLUTION_AVAILABLE";
		public const string upgradeWeaponRequiredLid = "LID_ELITE_MODE_TUTORIAL_WEAPON_UPGRADE_REQUIRED";
		public const string explainTechPowerRequirementsLid = "LID_ELITE_MODE_TUTORIAL_EXPLAIN_TECH_POWER_REQUIREMENTS";
		public const string explainNewStatsDialogTitle = "LID_ELITE_MODE_TUTORIAL_STATS_DIALOG_TITLE";
		public const string explainReturnToNormal = "LID_ELITE_MODE_TUTORIAL_EXPLAIN_HOW_TO_RETURN_TO_NORMAL";

		public EliteModeTutorialConsts(IReference reference)
		{
			// Every lookup except the stats dialog path at the end passes a default as its last
			// argument. String ids read this way are then resolved to typed refs through
			// reference.Get.
			killSwitch = reference.GetCommonValue<bool>("elite_mode_tutorial_killswitch", false);
			startMissionId = reference.GetCommonValue<InternedString>("elite_mode_tutorial_start_mission", "Mission_106");
			missionsToCompleteBeforeStart = reference.GetCommonValue("elite_mode_tutorial_completed_missions_to_introduce", 2);
			string introChapterRef = RefUtils.GetStringOrDefault(reference, "elite_mode_tutorial_intro_chapter", "Elite_Chapter_1");
			introductionChapter = reference.Get<ChapterRef>(introChapterRef);
			string introMissionRef = RefUtils.GetStringOrDefault(reference, "elite_mode_tutorial_intro_mission", "IntroEMT");
			introMission = reference.Get<MissionRef>(introMissionRef);
			string real1MissionRef = RefUtils.GetStringOrDefault(reference, "elite_mode_tutorial_first_real_mission", "1EMT");
			firstRealMission = reference.Get<MissionRef>(real1MissionRef);
			string real2MissionRef = RefUtils.GetStringOrDefault(reference, "elite_mode_tutorial_second_real_mission", "2EMT");
			secondRealMission = reference.Get<MissionRef>(real2MissionRef);
			// This flag is true when the saved state is NotStarted. With the next line,
			// isOldPlayer is true only when the state is NotStarted or RequiredMissionsCompleted
			// and the introduction chapter is already completed. For example, a player at
			// IntroMissionCompleted is never old here, whatever chapters are done.
			bool isEliteModeTutorialStarted = (Env.play.rules.gameState.EliteModeTutorialState == EliteModeTutorialState.NotStarted);
			bool isEliteModeTutorialMissionsCompleted = (Env.play.rules.gameState.EliteModeTutorialState == EliteModeTutorialState.RequiredMissionsCompleted);
			isOldPlayer = (isEliteModeTutorialStarted || isEliteModeTutorialMissionsCompleted) && Env.play.IsChapterCompleted(introductionChapter);
			wasTutorialFinished = TutorialProps.CommonTutorialCompleted;
			// The introduction text id is picked only here. A later UpdatePlayerOldiness call
			// changes isOldPlayer but leaves introductionLid as it was set.
			introductionLid = isOldPlayer ? "LID_INTRODUCE_ELITE_MODE_SWITCHER_FOR_VETERANS" : "LID_INTRODUCE_ELITE_MODE_SWITCHER_FOR_NEWBIES";
			// These texts are looked up once and stored as plain strings.
			evolutionIntroDialogTitle = Strings.GetString("LID_EVOLUTION_TUTORIAL_INTRO_DIALOG_TITLE");
			evolutionIntroDialogText = Strings.GetString("LID_EVOLUTION_TUTORIAL_INTRO_DIALOG_TEXT");
			upgradesRequiredDialogTitle = Strings.GetString("LID_EVOLUTION_TUTORIAL_UPGRADES_REQUIRED_DIALOG_TITLE");
			upgradesRequiredDialogText = Strings.GetString("LID_EVOLUTION_TUTORIAL_UPGRADES_REQUIRED_DIALOG_TEXT");
			explainRobotsDialogTitle = Strings.GetString("LID_ELITE_MODE_TUTORIAL_EXPLAIN_ROBOTS_TITLE");
			explainRobotsDialogText = Strings.GetString("LID_ELITE_MODE_TUTORIAL_EXPLAIN_ROBOTS_TEXT");
			// The weapon id is kept as a CommonValue and also resolved to its PlayerWeaponRef, so
			// steps can use either.
			evolutionWeaponId = reference.GetCommonValue<InternedString>("elite_mode_tutorial_evolution_weapon_id", "AR_Commando_XM7");
			evolutionWeaponRef = reference.Get<PlayerWeaponRef>(evolutionWeaponId);
			explainNewStatsDialogContentPath = RefUtils.GetString(reference, "elite_mode_tutorial_explain_new_stats_dialog_contents");
		}

		public CommonValue<bool> killSwitch { get; private set; }
		public CommonValue<InternedString> startMissionId { get; private set; }
		public CommonValue<int> missionsToCompleteBeforeStart { get; private set; }
		public ChapterRef introductionChapter { get; private set; }
		public MissionRef introductionChapterBossMission { get; private set; }
		public MissionRef introMission { get; private set; }
		public MissionRef firstRealMission { get; private set; }
		public MissionRef secondRealMission { get; private set; }
		public bool isOldPlayer { get; private set; }
		public bool wasTutorialFinished { get; private set; }
		public string evolutionIntroDialogTitle { get; private set; }
		public string evolutionIntroDialogText { get; private set; }
		public string upgradesRequiredDialogTitle { get; private set; }
		public string upgradesRequiredDialogText { get; private set; }
		public string explainRobotsDialogTitle { get; private set; }
		public string explainRobotsDialogText { get; private set; }
		public string explainNewStatsDialogContentPath { get; private set; }
		public string introductionLid { get; private set; }
		public CommonValue<InternedString> evolutionWeaponId { get; private set; }
		public PlayerWeaponRef evolutionWeaponRef { get; private set; }


		public void UpdatePlayerOldiness()
		{
			// Recomputes from chapter completion alone, without the saved-state check used in the
			// constructor.
			isOldPlayer = Env.play.IsChapterCompleted(introductionChapter);
		}
	}
}
