using System;
using System.Collections.Generic;

namespace Zenmetor.ObjectFsm
{
    /// <summary>
    /// Runs an action at once, unless another one is running: then it waits its turn, so an event
    /// dispatched from inside a reaction is handled after that reaction has finished.
    /// </summary>
    public class ActionQueue : IActionQueue
    {
        private readonly Queue<Action> _actions = new Queue<Action>();
        private bool _executing;

        public void Execute(Action action)
        {
            _actions.Enqueue(action);
            if (_executing)
                return;

            _executing = true;
            try
            {
                while (_actions.Count > 0)
                    _actions.Dequeue()();
            }
            finally
            {
                _executing = false;
                _actions.Clear();
            }
        }
    }
}
