/*
 * Runs the elite mode tutorial. StartUp reads its settings from the game reference and, unless the
 * kill switch is set, installs a start condition. Init then builds and starts the step queue, and
 * finishing all steps notifies Env.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class EliteModeTutorial : TutorialAbstract
	{
		private EliteModeTutorialConsts _consts;

		public EliteModeTutorialConsts consts
		{
			get { return _consts; }
		}

		public override void StartUp()
		{
			base.StartUp();
			_consts = new EliteModeTutorialConsts(Env.play.reference);
			if (_consts.killSwitch) return;
			_startCondition = new EliteModeTutorialStartCondition(_consts);
		}

		protected override void Init()
		{
			base.Init();
			_steps = new EliteModeTutorialSteps(this, _consts);
			_steps.Start();
		}

		protected override void OnAllStepsCompleted()
		{
			Env.UpdateEliteModeTutorialService();
		}
	}
}
