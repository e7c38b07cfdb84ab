/*
 * Succeeds when none of the enemy nodes found under Parent at Init is occupied.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Condition_AllUnitOnSetDied : Condition
	{
		public Transform Parent;
		
		private List<EnemyNode> _unitNodes;
		
		public Condition_AllUnitOnSetDied() {}
		
		public override void Init()
		{
			base.Init();
			CollectSpawnNodes();
		}

		public override void Release()
		{
			_unitNodes = null;
			base.Release();
		}

		public override bool Succeeded()
		{
			// An empty node set counts as success, because Any returns false on an empty list.
			return !_unitNodes.Any(n => n.IsOccupied);
		}
		
		public override void Reset() {}

		private void CollectSpawnNodes()
		{
			// Unity's GetComponentsInChildren includes Parent itself and by default skips inactive
			// objects.
			_unitNodes = new List<EnemyNode>(Parent.GetComponentsInChildren<EnemyNode>());
		}
	}
}
