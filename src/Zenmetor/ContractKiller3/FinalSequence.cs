/*
 * Base component for end-of-mission cutscenes. It listens for touches from Awake until it is
 * destroyed. Between StartSequence and FinishSequence it ticks the subclass OnUpdate and a skip
 * timer, and a touch release after the delay terminates the cutscene early. Subclasses call
 * SetSettings and base.StartSequence. FinishSequence resets the time scale and reports the status
 * through onComplete.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class FinalSequence : MonoBehaviour, Message.ISubscriber, MessageTouch.ISubscriber
    {
		/// <summary>
		/// The number of seconds after start, counted in Env.realTime, before a touch release can
		/// skip.
		/// </summary>
		private const float SKIP_TIME = 1f;

        public enum CompleteStatus
        {
            Complete,
            Skipped,
            Destroy
        }

        public Action<CompleteStatus> onComplete = null;
        public ObjectiveFinalSequenceType sequenceType;
        protected bool _started { get; private set; }
        protected bool _finished { get; private set; }
        protected CutsceneSequence _cutscene { get; set; }
        protected DefaultCutsceneSettings _cutsceneSettings { get; set; }
        
		float _timeFromStart = 0;

		public virtual void Awake()
		{
			_started = false;
			_finished = false;
            GameMessenger.Get<MessageTouch>().Subscribe(this);
        }
		
		public virtual void OnDestroy()
		{
			GameMessenger.Get<MessageTouch>().Unsubscribe(this);
			
			if (_cutscene != null)
			{
				// When the component goes away, a cutscene that is still live is terminated with
				// Destroy status.
				_cutscene.Terminate(CompleteStatus.Destroy);
			}
		}
		
		public virtual void StartSequence()
        {
            _started = true;
			_timeFromStart = 0;
        }
		
        public void OnTouch(MessageTouch.Type inputType, Vector2 screenPos)
        {
            // A skip needs a release, a started and unfinished sequence, more than SKIP_TIME
            // elapsed, and an existing cutscene. It then stops the colour fade and runs a 0.5
            // fade.
            if (inputType == MessageTouch.Type.Released && _started && _finished == false && _timeFromStart > SKIP_TIME && _cutscene != null)
            {
				_cutscene.Terminate(CompleteStatus.Skipped);
				_cutscene.fadeToBlack.StopFadeWithColor();
				_cutscene.fadeToBlack.Fade(null, false, 0.5f);
            }		
        }
		
        private void Update()
        {
            if (_started && _finished == false)
            {
                OnUpdate();
				// The timer advances after OnUpdate runs, using Env.realTime.Delta.
				_timeFromStart += Env.realTime.Delta;
            }
        }

        protected virtual void OnUpdate()
        {
        }
        protected void SetSettings(DefaultCutsceneSettings settings)
        {
            _cutsceneSettings = settings;
        }

        protected void FinishSequence(CompleteStatus status)
        {
            // Setting _finished first stops Update from calling OnUpdate and blocks any further
            // skips.
            _finished = true;
            Env.playTime.ResetTimeScale();
            
            if (onComplete != null)
            {
                onComplete(status);
            }
        }
    }
}
