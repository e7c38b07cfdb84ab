/*
 * Builds the ordered queue of elite mode tutorial steps and hands each one the shared constants.
 * Each step is paired with a tutorial state. A step reports it should be skipped when the saved
 * state compares greater than its own, so consecutive steps sharing a state are skipped or run
 * together.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EliteModeTutorialSteps : TutorialStepsAbstract
	{
		private EliteModeTutorialConsts _consts;

		public EliteModeTutorialSteps(ITutorialHUDProvider hudProvider, EliteModeTutorialConsts consts)
			: base(hudProvider)
		{
			_consts = consts;
			_steps = new Queue<TutorialStepBase>(new EliteModeTutorialStep[]
			{
				new EMTStep0_GroupSelect(EliteModeTutorialState.NotStarted),
				new EMTStep5_WaitForMissions(EliteModeTutorialState.Started),
				new EMTStep10_Start(EliteModeTutorialState.RequiredMissionsCompleted),
				new EMTStep20_Introduce(EliteModeTutorialState.RequiredMissionsCompleted),
				new EMTStep30_RunIntroMission(EliteModeTutorialState.RequiredMissionsCompleted),
				new EMTStep31_RouteBackToNormal(EliteModeTutorialState.IntroMissionCompleted),
				new EMTStep35_FinalizeIntroduction(EliteModeTutorialState.IntroMissionCompleted),
				new EMTStep40_RequiredRegionCompleted(EliteModeTutorialState.IntroductionShown),
				new EMTStep50_StartEvolutionTutorial(EliteModeTutorialState.IntroductionShown),
				new EMTStep60_WaitForUpgradeScreen(EliteModeTutorialState.IntroductionShown),
				new EMTStep70_GetAllOrdinaryUpgrades(EliteModeTutorialState.IntroductionShown),
				new EMTStep80_ProcessEvolution(EliteModeTutorialState.IntroductionShown),
				new EMTStep90_ExplainEvolutedStats(EliteModeTutorialState.IntroductionShown),
				new EMTStep95_SelectFirstEliteRegion(EliteModeTutorialState.WeaponEvolutionComplete),
				new EMTStep100_RunFirstEliteMission(EliteModeTutorialState.WeaponEvolutionComplete),
				new EMTStep110_FirstRealMissionCompleted(EliteModeTutorialState.WeaponEvolutionComplete),
				new EMTStep120_CampaignScreenAfterFirstRealMissionCompleted(EliteModeTutorialState.FirstRealMissionCompleted),
				new EMTStepFinal_Complete(EliteModeTutorialState.Completed)
			});

			// The step constructors only take a state, so consts must be set here before the queue
			// runs. The cast holds because every element comes from an EliteModeTutorialStep
			// array.
			foreach (var step in _steps)
			{
				(step as EliteModeTutorialStep).SetConsts(_consts);
			}
		}
	}
}
