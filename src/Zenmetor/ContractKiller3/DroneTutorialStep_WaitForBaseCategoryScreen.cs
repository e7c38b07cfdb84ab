/*
 * Waits for the base category screen as the shared step does, but shows its own landing screen
 * message and keeps the tutorial colliders disabled from preparation until the step finishes.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

using LocalizationStrings = Zenmetor.Localization.Strings;

namespace Zenmetor.ContractKiller3
{
	public class DroneTutorialStep_WaitForBaseCategoryScreen : TutorialStep_Base_WaitForBaseCategoryScreen
	{
		private object _storedCollidersState;

		protected override void OnPrepare()
		{
			base.OnPrepare();

			_storedCollidersState = TutorialColliders.Disable();
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);

			base.OnFinish();
		}

		protected override string LandingScreenMessage
		{
			get { return "LID_TM_TAP_BASE_TO_SEE_OPTIONS"; }
		}
	}
}
