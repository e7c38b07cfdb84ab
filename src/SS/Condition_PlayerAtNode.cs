/*
 * Compares the protagonist's current node with Node on each poll, with no latching.
 */
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Condition_PlayerAtNode : Condition
	{
		public PlayerNode Node;
		
		public Condition_PlayerAtNode() {}

		public override bool Succeeded()
		{
			return GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode == Node;
		}
		
		public override void Reset() {}
	}
}
