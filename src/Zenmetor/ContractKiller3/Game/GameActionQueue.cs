/*
 * Runs queued actions one at a time in the order they were added. The head of the list is the
 * current action and is started when it reaches the front. When the head completes, by finishing
 * or by termination, it is removed, actionCompleted is called with it, and the new head is
 * started. Remove on the head terminates it and lets that completion remove it. Clear drops every
 * entry without terminating any.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game
{
    public class GameActionQueue
    {
        public Action<GameAction> actionCompleted;

        private List<GameAction> _actions = new List<GameAction>();

        public GameActionQueue()
        {

        }

        public GameAction currentAction
        {
            get { return _actions.Count == 0 ? null : _actions[0]; }
        }

        public int count
        {
            get { return _actions.Count; }
        }

        public void Add(GameAction action)
        {
            var startNow = _actions.Count == 0;
            _actions.Add(action);
            if (startNow)
            {
                StartCurrentAction();
            }
        }

        public void Remove(GameAction action)
        {
            if (_actions.Count == 0)
            {
                return;
            }

            if (currentAction == action)
            {
                TerminateCurrentAction();
            }
            else
            {
                _actions.Remove(action);
            }
        }

        public void Clear()
        {
            _actions.Clear();
        }

        public void TerminateCurrentAction()
        {
            var curAction = currentAction;
            if (curAction == null)
            {
                return;
            }
            curAction.Terminate();
        }

        private void NextAction(GameAction prev)
        {
            // After Clear or a removal, a completing action that is no longer the head is ignored.
            if (prev != currentAction)
            {
                return;
            }
            prev.Complete -= NextAction;
            if (_actions.Count > 0)
            {
                _actions.RemoveAt(0);
            }
            var next = currentAction;
            if (actionCompleted != null)
            {
                actionCompleted(prev);
            }
            // If actionCompleted adds B to an emptied queue, Add has already started B and next is
            // null, so B is not started twice.
            if (next != null && next == currentAction)
            {
                StartCurrentAction();
            }
        }

        private void StartCurrentAction()
        {
            var curAction = currentAction;
            currentAction.Complete += NextAction;
            currentAction.Start();
        }
    }
}
