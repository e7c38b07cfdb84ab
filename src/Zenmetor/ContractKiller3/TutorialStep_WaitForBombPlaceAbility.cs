/*
 * Tutorial step that shows all HUD elements except consumables and waits until the player reaches
 * a bomb-plant objective node. Each finished node change reevaluates completion.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class TutorialStep_WaitForBombPlaceAbility : TutorialStep, Message.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber
    {
        protected override void OnStart()
        {
            ShowAll();
            HideConsumables();
            _playerCanPlaceBomb = false;
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
        }

        protected override void OnFinish()
        {
        }

        protected override void OnCleanup()
        {
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _playerCanPlaceBomb;
        }

        #region MessagePlayerNodeChangeFinished.ISubscriber
        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {
            // The result is assigned, not latched: moving on to a non-bomb node before IsComplete
            // is read sets the flag back to false.
            _playerCanPlaceBomb = IsBombNode(node);
        }
        #endregion

        #region Private methods

        private static Boolean IsBombNode(PlayerNode node)
        {
            // A node counts only when it is an Objective node whose objective type is BomberPlant.
            return node.Type == PlayerNode.NodeType.Objective && 
                node.NodeObjectiveType == PlayerNode.ObjectiveType.BomberPlant;
        }
        #endregion

        private Boolean _playerCanPlaceBomb;
    }
}
