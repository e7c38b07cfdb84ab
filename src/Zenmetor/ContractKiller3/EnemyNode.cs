/*
 * Enemy node with an occupied flag and a serialized spawn flag, handing out a new default idle
 * instruction set on each request.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnemyNode : UnitNode, IOccupiedNode, ISpawnNode
	{
		private bool _occupied;
		
		[SerializeField]
		private bool isSpawnPoint = false;
		public bool IsSpawn
		{
			get {return isSpawnPoint;}
			set {isSpawnPoint=value;}
		}

		public bool IsOccupied
		{
			get { return _occupied; }
			set { _occupied = value; }
		}
		
		public IIdleNodeProcessingInstructions GetIdleProcessingInstructions()
		{
			return new DefaultIdleNodeProcessingInstructions();
		}
	}
}
