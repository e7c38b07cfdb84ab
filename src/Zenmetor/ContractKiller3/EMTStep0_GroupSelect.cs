/*
 * Opens the elite mode tutorial by setting its state. Old players and players who finished the
 * tutorial go straight to required missions completed; all others go to started.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EMTStep0_GroupSelect : EliteModeTutorialStep
	{
		public EMTStep0_GroupSelect(EliteModeTutorialState requiredState)
			: base(requiredState)
		{}

		public override bool ShouldBeSkipped()
		{
			return base.ShouldBeSkipped();
		}

		protected override void OnStart()
		{
			base.OnStart();

			if (_consts.isOldPlayer || _consts.wasTutorialFinished)
			{
				Env.play.SetEliteModeTutorialState(EliteModeTutorialState.RequiredMissionsCompleted);
			}
			else
			{
				Env.play.SetEliteModeTutorialState(EliteModeTutorialState.Started);
			}
		}

		protected override bool IsComplete()
		{
			// Old players must also have completed the support drone tutorial, and every player
			// waits until no dialog is open.
			return base.IsComplete() && (!_consts.isOldPlayer || TutorialProps.IsSupportDroneTutorialCompleted) && !Singleton.Instance.AreAnyDialogs();
		}
	}
}
