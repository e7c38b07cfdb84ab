/*
 * Endless-mode HUD that shows the running score and the current floor. Awake destroys it outside
 * endless mode and holds the appearance animation until gameplay loads. A score change updates the
 * digit animation and plays a scale-up and a scale-down pulse. On a checkpoint, the floor label is
 * refreshed after a one-second wait.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3.HUD {
    public class ScoreIndicator : MonoBehaviour, GameplayLoadedMessage.ISubscriber, MessageCheckPointTriggered.ISubscriber, Message.ISubscriber
    {
        #region configurable

        public SwitchNumberAnimation score;
        public SwitchTextAnimation floor;
        public UIAnimationAutoPlay updateAnimation;
        public UIAnimationAutoPlay appearanceAnimation;
        public UIAnimationAutoPlay scoreScaleUp;
        public UIAnimationAutoPlay scoreScaleDown;
        #endregion

        #region Internal vars

        long _score;
        WaitForSecondsOperation _wait;

        #endregion

        #region Callbacks

        void Awake()
        {
            // A null mission keeps the indicator.
            if(PrototypeGame.Mission != null && !PrototypeGame.Mission.IsEndless) {
                Destroy (gameObject);
                return;
            }
            // Play followed by Pause sets up the appearance animation without running it;
            // OnGameplayLoaded plays it.
            appearanceAnimation.Play ();
            appearanceAnimation.Pause();
            GameMessenger.Get<GameplayLoadedMessage> ().Subscribe (this);
        }
        void Start()
        {
            // Shows the initial score of 0 and the starting floor.
            score.SetValue((int)_score);
            UpdateFloor ();
            GameMessenger.Get<MessageCheckPointTriggered> ().Subscribe (this);
        }
        
        void OnDestroy()
        {
            GameMessenger.Get<MessageCheckPointTriggered> ().Unsubscribe (this);
            GameMessenger.Get<GameplayLoadedMessage>().Unsubscribe(this);
        }
        #endregion

        public void OnGameplayLoaded ()
        {
            appearanceAnimation.Play ();
        }

        public void ChangeScoreBy(long value)
        {
            SetScore(_score + value);
        }

        public void SetScore(long value)
        {
            // An unchanged value skips the pulse animation.
            if(value == _score)
                return;
            _score = value;
            score.SetValue ((int)value);
            var scale = scoreScaleUp.collectedAnimations [0] as UIAnimationScaleAbsolute;
            // The pulse starts from the current scale, so a pulse that interrupts another one
            // continues from that size.
            scale.from = score.gameObject.transform.localScale;
            scoreScaleUp.Play ();
            scoreScaleDown.Play ();
        }



        public void OnCheckPointTriggered()
        {
            // Delays the floor refresh by one second, using a timed operation bound to this game
            // object.
            _wait = new WaitForSecondsOperation (1f, gameObject);
            _wait.finished += UpdateFloor;
        }

        public void OnPlayerStartedMovingToCheckPoint()
        {
        }
        
        public void OnPlayerFinishedMovingToCheckPoint()
        {
        }

        void UpdateFloor()
        {
            updateAnimation.Play ();
            floor.SetText (Strings.GetStringFormat ("LID_STOREY", GameplayController.EndlessModeController.Floor));
        }
    }
}
