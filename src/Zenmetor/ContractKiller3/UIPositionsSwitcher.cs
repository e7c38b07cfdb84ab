/*
 * Moves a set of targets between preset layouts. SetPositionNumber takes the position at that
 * index from each element's list and copies its world position to the element's target. With
 * AllowHiding, a target with no position for the number, because the index is out of range or the
 * entry is null, is deactivated, and the others are activated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
	public class UIPositionsSwitcher : MonoBehaviour
	{
		[Serializable]
		public class Element
		{
			public Transform Target;
			public List<Transform> Positions = new List<Transform>();
		}
		public List<Element> Elements = new List<Element>();
		public bool AllowHiding = true;
		
		public void SetPositionNumber(int number)
		{
			foreach (var element in Elements)
			{
				if (element.Target != null)
				{
					Transform position = null;
					if (number >= 0 && number < element.Positions.Count) {
						position = element.Positions[number];
					}
					
					// Nothing is moved when the chosen position is the target itself.
					if (position != null && position != element.Target.transform)
					{
						element.Target.position = position.position;
					}
					
					if (AllowHiding) {
						element.Target.gameObject.SetActive(position != null);
					}
				}
			}
		}
	}
}
