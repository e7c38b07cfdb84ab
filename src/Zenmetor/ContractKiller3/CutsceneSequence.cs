using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Runs a final sequence's actions one after another with a fade and a cutscene camera on the
    /// given object, and reports once how it ended: Complete when the last action is done, or the
    /// status given to Terminate.
    /// </summary>
    public class CutsceneSequence
    {
        private ActionSequence _sequence;
        private Action<FinalSequence.CompleteStatus> _onComplete;

        public CutsceneFadeController fadeToBlack { get; private set; }
        public CutsceneCameraController cameraController { get; private set; }

        public CutsceneSequence(GameObject owner)
        {
            fadeToBlack = owner.GetComponent<CutsceneFadeController>() ?? owner.AddComponent<CutsceneFadeController>();
            cameraController = owner.GetComponent<CutsceneCameraController>() ?? owner.AddComponent<CutsceneCameraController>();
        }

        public void StartSequence(GameAction[] actions, Action<FinalSequence.CompleteStatus> onComplete)
        {
            _onComplete = onComplete;
            _sequence = new ActionSequence(actions);
            _sequence.OnFinish += action => Complete(FinalSequence.CompleteStatus.Complete);
            _sequence.Start();
        }

        public void StartSequence(GameAction action1, GameAction action2, GameAction action3, GameAction action4,
                                  Action<FinalSequence.CompleteStatus> onComplete)
        {
            StartSequence(new[] { action1, action2, action3, action4 }, onComplete);
        }

        /// <summary>Stops the running action; does nothing once the sequence has ended.</summary>
        public void Terminate(FinalSequence.CompleteStatus status)
        {
            if (_sequence == null)
                return;
            _sequence.TerminateIfRunning();
            Complete(status);
        }

        private void Complete(FinalSequence.CompleteStatus status)
        {
            var onComplete = _onComplete;
            _onComplete = null;
            if (onComplete != null) onComplete(status);
        }
    }
}
