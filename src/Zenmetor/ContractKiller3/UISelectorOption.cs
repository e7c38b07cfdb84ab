/*
 * One option of a UISelector: when it becomes selected it reports its Value to the selector, and
 * on each refresh it plays its tweeners one way or the other depending on whether it is the
 * current value.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public class UISelectorOption : MonoBehaviour
	{
		public UISelector Selector;
		public UITweener[] Tweeners;

		public int Value;

		public void OnSelect(bool selected)
		{
			if(selected)
				Selector.Select(Value);
		}

		public void UpdateWith(int value)
		{
			// Tweeners play forward for options that are not the current value and in reverse for
			// the selected one.
			Array.ForEach(Tweeners, t => t.Play(value != Value));
		}
	}
}
