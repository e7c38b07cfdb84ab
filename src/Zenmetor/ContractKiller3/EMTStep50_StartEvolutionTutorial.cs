/*
 * Starts the evolution part with a story dialog and its analytics step. Closing the dialog calls
 * PrepareForEvolution, which equips the evolution weapon through the rules and completes the step.
 */
namespace Zenmetor.ContractKiller3
{
	public class EMTStep50_StartEvolutionTutorial : EliteModeTutorialStep
	{
		private bool _prepared;
		 
		 
		public EMTStep50_StartEvolutionTutorial(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}
		
		
		protected override void OnStart()
		{
			base.OnStart();

			// Show dialog
			StoryDialog dialog = StoryDialog.Create(
				_consts.evolutionIntroDialogTitle, _consts.evolutionIntroDialogText);
			dialog.SetOnCloseAction(PrepareForEvolution);
			
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_START);
		}
		
		
		protected void PrepareForEvolution()
		{
			// Runs only when the dialog closes, so the weapon is not equipped while the dialog is
			// open.
			Env.play.rules.EquipItem(_consts.evolutionWeaponId.Get(), -1);
			_prepared = true;
		}
		

		protected override bool IsComplete()
		{
			// Becomes true only after the equip call in PrepareForEvolution has returned.
			return _prepared;
		}
	}
}
