/*
 * Installs MDUTutorialStartCondition at startup. Init builds the fixed MDU step queue, with this
 * tutorial acting as the HUD provider, and starts it. After the last step, the MDU tutorial
 * service is refreshed.
 */
using Services;

namespace Zenmetor.ContractKiller3
{
    public class MDUTutorial : TutorialAbstract
    {
        public override void StartUp()
        {
            base.StartUp();
            _startCondition = new MDUTutorialStartCondition();
        }

        protected override void Init()
        {
            base.Init();
            _steps = new MDUTutorialSteps(this);
            _steps.Start();
        }
        
        protected override void OnAllStepsCompleted()
        {
            base.OnAllStepsCompleted();
            Env.UpdateMDUTutorialService();
        }
    }
}
