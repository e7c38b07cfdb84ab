using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Calls every registered listener in the order it was added. The same listener can be added
    /// more than once and is then called once per registration.
    /// </summary>
    public class EventDispatcher<T>
    {
        public delegate void Listener(T arg);

        private readonly List<Listener> _listeners = new List<Listener>();

        public void AddListener(Listener listener)
        {
            if (listener == null)
            {
                throw new InvalidOperationException("Can't add null listener");
            }
            _listeners.Add(listener);
        }

        public void RemoveListener(Listener listener)
        {
            _listeners.Remove(listener);
        }

        public void Clear()
        {
            _listeners.Clear();
        }

        public void Dispatch(T arg)
        {
            // Adding or removing a listener from inside a callback changes the list, so the loop
            // runs over a copy taken before the first call.
            foreach (Listener listener in _listeners.ToArray())
            {
                listener(arg);
            }
        }
    }
}
