/*
 * On click, forces the given tutorial step, then restarts the game once the queued network
 * operations have been flushed.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class CheatTutorialButton : UnityEngine.MonoBehaviour
    {
        public TutorialData.Step Step;

        void OnClick()
        {
            Env.play.SetTutorialStep(Step, true);

            Env.netflow.FlushOperationsQueue(() =>
                                             Env.Restart());
        }
    }
}
