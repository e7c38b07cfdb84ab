namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Whether the character is hidden behind the cover of the node it stands on (every node the
	/// player stops at gives cover).
	/// </summary>
	public class CoveringBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		private bool _hidden;

		public bool IsCovering()
		{
			if (!_hidden)
				return false;
			var traveler = actor as IActorTraveler;
			var node = traveler != null && traveler.travelingBehaviour != null ? traveler.travelingBehaviour.CurrentNode : null;
			return node != null;
		}

		public void HideInCover()
		{
			_hidden = true;
		}

		public void UnhideInCover()
		{
			_hidden = false;
		}

		public override void Cleanup()
		{
			_hidden = false;
			base.Cleanup();
		}
	}
}
