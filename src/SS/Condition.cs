/*
 * Base for script conditions: Succeeded is polled for the current result, and Reset clears any
 * state the condition has latched.
 */
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public abstract class Condition : Element
	{
		public abstract bool Succeeded();

		public abstract void Reset();
	}
}
