/*
 * Tints a widget with one of two colors according to the UIToggle on the same GameObject; Awake
 * registers OnToggle on the toggle's onChange list.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UIToggle))]
	public class UIToggleColor : MonoBehaviour
	{
		public UIWidget Widget;

		public Color ColorOn;
		public Color ColorOff;

		UIToggle _toggle;

		void Awake()
		{
			_toggle = gameObject.GetComponent<UIToggle>();
			EventDelegate.Add(_toggle.onChange, OnToggle);
		}

		void OnToggle()
		{
			// With no widget assigned a toggle change is ignored.
			if (Widget != null) {
				Widget.color = _toggle.value ? ColorOn : ColorOff;
			}
		}
	}
}
