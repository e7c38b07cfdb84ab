/*
 * Plays the mission's final sequences one after another once the player enters this state.
 * Entering disables bomb activation and sets a HUD state based on the previous state, switching to
 * the LAW rocket launcher when coming from its scope. It then either starts the sequences at once
 * or waits a configured delay that OnUpdate counts down. Finish loads the objective controller's
 * sequences into a stack, and TryShowNextFinalSequence pops and starts them one at a time,
 * chaining itself to each one's onComplete. When the stack runs out, or a sequence ends with a
 * status other than Complete or Destroy, a Finished message is sent.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    // final cutscene/fmv
    public class PlayerStateFinalSequence : PlayerState
    {
        /// <summary>
        /// Holds the sequences still to play, with the next one on top. It is null until Finish
        /// builds it.
        /// </summary>
        private Stack<FinalSequence> _finalSequencesStack;
        /// <summary>
        /// Seconds left before Finish runs. Zero or less means no countdown is active.
        /// </summary>
        private float _timeBeforeStartFinalSequence = 0;
        /// <summary>
        /// Set when entered from the LAW rocket scope. Before the sequences start, the consumable
        /// weapon is hidden and the HUD is set back to the default pre-final state.
        /// </summary>
        private bool _comeFromRocketLauncher = false;

        public PlayerStateFinalSequence()
        {
            
        }

        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            // Cleared on entry so that no stack from an earlier entry is used before Finish builds
            // a new one.
            _finalSequencesStack = null;

            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);

            if (prevState is PlayerStateInScope)
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceScope);
            }
            else if (prevState is PlayerStateInLawRocketScope)
            {
                // The rocket launcher is made current so the scope HUD state keeps showing it
                // during the pre-final phase.
                GetPlayerController().WeaponController.SwitchToConsumableShootingWeapon(Zenmetor.ContractKiller3.Model.WeaponType.LawRocketLauncher);
                GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceScope);
                _comeFromRocketLauncher = true;
            }
            else
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceDefault);
            }

            List<FinalSequence> finalSequences = GameplayController.ObjectiveController.FinalSequences;

            // Decides between starting at once and waiting the configured delay.
            bool isOneShotFMV = false;
            // A null list, a first entry that is a bullet camera or bomb sequence, a missing
            // objective, or a non-victory result all skip the delay and start at once. An empty
            // list also starts at once.
            if (finalSequences == null 
                || finalSequences.Count == 0
                || finalSequences[0] is BulletCamera
                || (finalSequences[0] is BombObjectiveSequence)
                || GameplayController.ObjectiveController.Objective == null
                || !ObjectiveController.IsVictory(GameplayController.ObjectiveController.Objective.Result))
            {
                isOneShotFMV = true;
            }

            if (isOneShotFMV)
            {
                // A zero delay keeps OnUpdate from counting down, so Finish runs only from here.
                _timeBeforeStartFinalSequence = 0;

                if (_comeFromRocketLauncher)
                {
                    GetPlayerController().WeaponController.HideConsumableShootingWeapon();
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceDefault);
                }

                // Called from inside OnEnter, so the first sequence starts during entry.
                Finish();
            }
            else
            {
                // The delay is read from reference data. OnUpdate subtracts deltaTime from it, so
                // it is in seconds.
                _timeBeforeStartFinalSequence = RefUtils.GetFloat(Env.play.reference, "delay_after_win_mission");
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            OnExit();
            base.OnDestroy();
        }

        public override bool IsStateReadyToSwitch()
        {
            // Always reports not ready, so this state never hands over through the ready check.
            return false;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (_timeBeforeStartFinalSequence > 0)
            {
                // Example: a delay of 2.0 at 60 frames per second loses about 0.0167 each frame
                // and reaches zero after about 120 frames. Finish then runs once, because later
                // frames fail the check above.
                _timeBeforeStartFinalSequence -= UnityEngine.Time.deltaTime;

                if (_timeBeforeStartFinalSequence <= 0)
                {
                    if (_comeFromRocketLauncher)
                    {
                        GetPlayerController().WeaponController.HideConsumableShootingWeapon();
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceDefault);
                    }

                    Finish();
                }
            }
        }

        void Finish()
        {
            // put all final sequences into the stack
            _finalSequencesStack = new Stack<FinalSequence>();
            if (GameplayController.ObjectiveController.FinalSequences != null)
            {
                // Pushing from last to first leaves the list's first entry on top. For a list A,
                // B, C the pushes are C, B, A, and A is popped first.
                for (int i = GameplayController.ObjectiveController.FinalSequences.Count - 1; i >= 0; i--)
                {
                    _finalSequencesStack.Push(GameplayController.ObjectiveController.FinalSequences[i]);
                }
            }
            // Starting with Complete makes the first pop happen. With a null or empty list, the
            // Finished message is sent straight away.
            TryShowNextFinalSequence(FinalSequence.CompleteStatus.Complete);
        }

        void SendFinalSequenceFinished()
        {
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Finished);
        }

        private void TryShowNextFinalSequence(FinalSequence.CompleteStatus status)
        {
            // Only a Complete status moves on to the next sequence.
            if (status == FinalSequence.CompleteStatus.Complete && _finalSequencesStack != null && _finalSequencesStack.Count > 0)
            {
                FinalSequence nextSequence = _finalSequencesStack.Pop();
                nextSequence.StartSequence();
                // The handler is attached after StartSequence. Each sequence calls back here with
                // its own status, which drives the chain.
                nextSequence.onComplete += this.TryShowNextFinalSequence;
            }
            else if (status != FinalSequence.CompleteStatus.Destroy)
            {
                // A Destroy status ends the chain silently. Any other status, or an empty stack
                // after Complete, reports that the final sequences are finished.
                this.SendFinalSequenceFinished();
            }
        }
    }
}
