namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Nodes of the class T.
	/// </summary>
	public class NodeTypeSpecification<T> : INodeSpecification where T : UnitNode
	{
		public bool IsSatisfied(UnitNode node)
		{
			return node is T;
		}
	}
}
