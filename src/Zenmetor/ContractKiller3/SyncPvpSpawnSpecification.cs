namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The real-time duel's spawn nodes of one group: player nodes of the SyncPvpSpawn type whose
	/// object carries the group's tag.
	/// </summary>
	public class SyncPvpSpawnSpecification : INodeSpecification
	{
		private readonly string _groupTag;

		public SyncPvpSpawnSpecification(string groupTag)
		{
			_groupTag = groupTag;
		}

		public bool IsSatisfied(UnitNode node)
		{
			var playerNode = node as PlayerNode;
			return playerNode != null && playerNode.Type == PlayerNode.NodeType.SyncPvpSpawn && playerNode.tag == _groupTag;
		}
	}
}
