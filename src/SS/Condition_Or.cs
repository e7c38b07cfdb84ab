/*
 * Logical OR over the child conditions that Condition_List gathers.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Condition_Or : Condition_List
	{
		public Condition_Or() {}
		
		public override bool Succeeded()
		{
			// All children are evaluated first, so stateful children still update. With no
			// children the result is false.
			List<bool> conditionResults = ConditionResults();
			
			foreach (var conditionResult in conditionResults)
			{
				if (conditionResult)
				{
					return true;
				}
			}

			return false;
		}
	}
}
