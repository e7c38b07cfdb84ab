/*
 * Logical AND over the child conditions that Condition_List gathers.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Condition_And : Condition_List
	{
		public Condition_And() {}

		public override bool Succeeded()
		{
			// Every child is evaluated before checking, which matters for children that update
			// state while polled. With no children the result is true.
			List<bool> conditionResults = ConditionResults();
			
			foreach (var conditionResult in conditionResults)
			{
				if (!conditionResult)
				{
					return false;
				}
			}

			return true;
		}
	}
}
