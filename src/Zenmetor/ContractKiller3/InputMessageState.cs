/*
 * Keeps a pressed or released flag for every MessageInput.Type. Awake fills it with false for each
 * enum value, and MessageInput notifications then update it until the component is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
    public class InputMessageState : MonoBehaviour, ISubscriber, MessageInput.ISubscriber
    {
        Dictionary<MessageInput.Type, bool> _inputState = new Dictionary<MessageInput.Type, bool>();
        
        public bool IsActive(MessageInput.Type inputType)
        {
            // Before Awake runs, the dictionary is empty and this indexer throws. After Awake,
            // every enum value has an entry.
            return _inputState[inputType];
        }
        
        void Awake()
        {
            // Clearing first means a repeated Awake cannot hit a duplicate-key exception from Add.
            _inputState.Clear();
            foreach(MessageInput.Type type in Enum.GetValues(typeof(MessageInput.Type)))
            {
                _inputState.Add(type, false);
            }
            GameMessenger.Get<MessageInput>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
        }

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            _inputState[inputType] = pressed;
        }
    }
}
