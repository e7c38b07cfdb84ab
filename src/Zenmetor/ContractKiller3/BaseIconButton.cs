/*
 * Holds a one-shot click action. OnClick runs whatever SetOnClick stored and then clears it, so
 * further clicks do nothing until an action is set again.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BaseIconButton : MonoBehaviour
    {
        private Action _onClick;

        public void OnClick()
        {
            if (_onClick != null)
            {
                _onClick();
                _onClick = null;
            }
        }

        public void SetOnClick(Action click)
        {
            _onClick = click;
        }
    }
}
