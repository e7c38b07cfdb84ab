/*
 * Base tutorial step for in-mission waits that completes when the game reports LevelFinished. It
 * hides the HUD message when the final sequence starts or gameplay finishes. It forwards
 * gameplay-finished, result-dialog, level-up-dialog and unit-death events to virtual hooks that
 * subclasses override, and those hooks do nothing by default.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class TutorialStep_WaitForLevelFinished : TutorialStep, Message.ISubscriber, MessageFinalSequence.ISubscriber, 
        MessageGame.ISubscriber, MessageUnitDied.ISubscriber
    {

        protected override void OnStart()
        {
            _levelFinished = false;

            GameMessenger.Get<MessageGame>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
        }

        protected override void OnFinish()
        {
        }

        protected override void OnCleanup()
        {
            GameMessenger.Get<MessageGame>().Unsubscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
            GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _levelFinished;
        }

        #region MessageFinalSequence.ISubscriber methods

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            switch (messageType)
            {
                case MessageFinalSequence.Type.Started:
                    HideMessage();
                    break;
            }
        }
        #endregion

        #region MessageGame.ISubscriber Methods
        public void OnGame(MessageGame.Type messageType)
        {
            switch (messageType)
            {
                case MessageGame.Type.GameplayFinished:
                    // The message is hidden before the subclass hook runs, so overrides see it
                    // already hidden.
                    HideMessage();
                    OnGameplayFinished();
                    break;

                case MessageGame.Type.ResultDialogClosed:
                    OnResultDialogClosed();
                    break;

                case MessageGame.Type.LevelUpDialogOpened:
                    OnLevelUpDialogOpened();
                    break;

                case MessageGame.Type.LevelUpDialogClosed:
                    OnLevelUpDialogClosed();
                    break;

                case MessageGame.Type.LevelFinished:
                    // Only LevelFinished completes the step; the dialog messages only trigger
                    // hooks.
                    _levelFinished = true;
                    break;
            }
        }
        #endregion

        #region MessageUnitDied.ISubscriber methods
		
		/// <summary>
		/// The unit, weapon and hit arguments are dropped; subclasses only learn that some unit
		/// died.
		/// </summary>
		public void OnUnitDied(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
        {
            OnUnitDied();
        }
		
        #endregion

		protected virtual void OnGameplayFinished()
		{}
		
		protected virtual void OnResultDialogClosed()
		{}
        
        protected virtual void OnLevelUpDialogOpened()
        {}
        
        protected virtual void OnLevelUpDialogClosed()
        {}
        
        protected virtual void OnUnitDied()
        { }
        
        #region Private Methods

        private void HideMessage()
        {
            hud.Message.Hide();
        }

        #endregion

        private Boolean _levelFinished;
    }
}
