using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player crouches behind the cover of the node he is on, except at a node where he stands
	/// to shoot (a high cover).
	/// </summary>
	public class PlayerCrouchingBehaviour : CrouchingBehaviour
	{
		private ITravelingBehaviour _traveling;

		/// <summary>
		/// At a standing node, or stood up at his shooting position (the LAW's scope stands him up).
		/// </summary>
		public bool IsStandOnShooting
		{
			get
			{
				var node = CurrentNode;
				return node != null && node.IsStandingNode || ((ICharacterAnimation)actor).animationBehaviour.BaseLayerAction == PlayerStateInLawRocketScope.FIRE_POSITION_ACTION_ID;
			}
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			var traveler = actor as IActorTraveler;
			_traveling = traveler != null ? traveler.travelingBehaviour : null;
			if (_traveling != null)
				_traveling.travelFinishedEvent += OnTravelFinished;
			OnTravelFinished(_traveling != null ? _traveling.CurrentNode : null);
		}

		public override void Cleanup()
		{
			if (_traveling != null)
				_traveling.travelFinishedEvent -= OnTravelFinished;
			_traveling = null;
			base.Cleanup();
		}

		private PlayerNode CurrentNode
		{
			get { return _traveling != null ? _traveling.CurrentNode as PlayerNode : null; }
		}

		private void OnTravelFinished(UnitNode node)
		{
			var playerNode = node as PlayerNode;
			isCrouching = playerNode != null && !playerNode.IsStandingNode;
		}
	}
}
