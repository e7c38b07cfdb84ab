/*
 * Unit node with a settable occupied flag kept in a private field.
 */
namespace Zenmetor.ContractKiller3
{
    public class EnemyDroneNode : UnitNode, IOccupiedNode
	{
		private bool _occupied;

		public bool IsOccupied
		{
			get { return _occupied; }
			set { _occupied = value; }
		}
	}
}
