/*
 * A wait-for-completed-missions step whose required count comes from reference data. The text
 * under its reference name is passed to int.Parse, so non-numeric text throws an exception instead
 * of yielding a count.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForSomeMissions : TutorialStep_WaitForCompletedMissions
	{
		private const string MISSIONS_COUNT_REF_NAME = "tutorial_missions_count_before_pvp";

		public TutorialStep_WaitForSomeMissions() : base(TutorialData.Step.WaitForSomeMissions)
		{
		}

		protected override int GetMissionsToCompleteCount()
		{
			return int.Parse(RefUtils.GetString(Env.play.reference, MISSIONS_COUNT_REF_NAME));
		}
	}
}
