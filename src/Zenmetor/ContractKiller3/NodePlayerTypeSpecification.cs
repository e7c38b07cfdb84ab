namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Player nodes of one type (the room's start, its finish...).
	/// </summary>
	public class NodePlayerTypeSpecification : INodeSpecification
	{
		private readonly PlayerNode.NodeType _type;

		public NodePlayerTypeSpecification(PlayerNode.NodeType type)
		{
			_type = type;
		}

		public bool IsSatisfied(UnitNode node)
		{
			var playerNode = node as PlayerNode;
			return playerNode != null && playerNode.Type == _type;
		}
	}
}
