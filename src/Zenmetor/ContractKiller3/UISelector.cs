/*
 * Keeps one selected integer among a group of options. Init sets the value and refreshes every
 * option without invoking a callback. Select refreshes the options only when the value changes but
 * always reports the value to the callback.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using System;

namespace Zenmetor.ContractKiller3
{
	public class UISelector : MonoBehaviour
	{
		public UISelectorOption[] Options;
		private int _value;
		public Action<int> _onSelect;

		public void Init(int val, Action<int> onSelect)
		{
			// Forced so the options are drawn even when val equals the default of 0.
			UpdateWith(val, true);

			_onSelect = onSelect;
		}

		public void Select(int val)
		{
			UpdateWith(val, false);
			
			// Runs even when the value did not change.
			_onSelect.InvokeEvent(_value);
		}

		private void UpdateWith(int val, bool forced)
		{
			if (forced || val != _value) {
				_value = val;
				foreach (var option in Options)
				{
					option.UpdateWith(_value);
				}
			}
		}
	}
}
