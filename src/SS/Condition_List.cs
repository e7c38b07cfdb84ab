/*
 * Base for conditions that combine the Condition children under its own transform; it manages
 * their lifecycle.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public abstract class Condition_List : Condition
	{
		private List<Condition> _conditions;

		protected Condition_List() {}

		public override void Init()
		{
			base.Init();
			// Children are found once at Init, so conditions added later are not included.
			_conditions = GetChildrenOfType<Condition>(transform);
            foreach (Element condition in _conditions)
			{
				condition.Init();
			}
		}

		public override void Release()
		{
            foreach (Condition condition in _conditions)
			{
				// Each child is reset before release, so latched state does not carry over into
				// the next Init.
				condition.Reset();
				condition.Release();
			}

			_conditions = null;
			
			base.Release();
		}
		
		protected List<bool> ConditionResults()
		{
			return _conditions.ConvertAll(condition => condition.Succeeded());
		}
		
		public override void Reset()
		{
			// Guarded because Reset can be called before Init or after Release, when the list is
			// null.
			if (_conditions != null)
			{
                foreach (Condition condition in _conditions)
				{
					condition.Reset();
				}
			}
		}
	}
}
