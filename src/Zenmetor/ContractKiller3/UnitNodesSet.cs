/*
 * Collects this object's child UnitNodes the first time it is asked and returns the same cached
 * list afterward.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3{

public class UnitNodesSet : MonoBehaviour {

	private List<UnitNode> _nodes = null;
	
	public List<UnitNode> CollectNodes(){
		if (_nodes == null){
			// Inactive objects are searched too, but only nodes whose own active flag is on are
			// kept, even when a parent is inactive.
			_nodes = GetComponentsInChildren<UnitNode>(true).Where(n => n.gameObject.activeSelf).ToList();
		}
		return _nodes;
	}
}

}//Zenmetor.ContractKiller3
