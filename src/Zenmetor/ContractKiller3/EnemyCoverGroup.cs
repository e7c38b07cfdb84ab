/*
 * Collects the EnemyFiringNode components on this object and its children, and carries an occupied
 * flag that Start resets to false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnemyCoverGroup : MonoBehaviour {
		
		private bool _occupied = false;
		private List<EnemyFiringNode> _nodesList = new List<EnemyFiringNode>();
		
		void Start (){
			_nodesList = new List<EnemyFiringNode>(GetComponentsInChildren<EnemyFiringNode>());
			Occupied = false;
		}
		
		public List<EnemyFiringNode> NodesList {
			get{return _nodesList;}
		}
		
		public bool Occupied {
			get {
				return _occupied;
			}
			set {
				_occupied = value;
			}
		}
	}
}
