namespace Zenmetor.Actor
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenmetor.ContractKiller3;

	/// <summary>
	/// Moves the player from node to node: leaves the current cover, runs through the transitional
	/// nodes on the way, sends MessagePlayerArriveToNode and starts the arrival at the distance its
	/// curve needs and, once arrived, makes the end node current and tells travelFinishedEvent.
	/// </summary>
	public class PlayerTravelingBehaviour : Actor.Behaviour, ITravelingBehaviour
	{
		public event Action<UnitNode> travelFinishedEvent;

		public UnitNode CurrentNode { get; private set; }
		public UnitNode TargetNode { get; private set; }

		private PlayerUnit _player;

		public override void Init(Actor actor)
		{
			base.Init(actor);
			_player = actor as PlayerUnit;
		}

		public override void Cleanup()
		{
			travelFinishedEvent = null;
			_player = null;
			base.Cleanup();
		}

		public void PlaceOnNode(UnitNode node)
		{
			CurrentNode = node;
			TargetNode = node;
			var playerNode = node as PlayerNode;
			actor.transform.position = node.transform.position;
			actor.transform.rotation = playerNode != null ? playerNode.NodeForwardRotation : node.transform.rotation;
		}

		public void MoveToNode(UnitNode targetNode, float speed)
		{
			TargetNode = targetNode;
			var current = CurrentNode as PlayerNode;
			var link = FindLink(CurrentNode, targetNode);
			((IActorMotion)_player).motionBehaviour.moveSpeed = speed;
			if (link == null)
				Run(link);
			else
				_player.leaveNodeBehaviour.StartLeaveNode(current, targetNode as PlayerNode, delegate { Run(link); }, link);
		}

		/// <summary>
		/// Runs along the transitional nodes to the end node and stops short of it by the
		/// distance the arrival needs.
		/// </summary>
		private void Run(PlayerNodeLink link)
		{
			var points = new List<Vector3> { actor.transform.position };
			var endNode = TargetNode as PlayerNode;
			while (endNode.IsTransitional && endNode.Links.Count > 0)
			{
				points.Add(endNode.transform.position);
				link = endNode.Links[0] as PlayerNodeLink;
				endNode = endNode.Links[0].LinkedNode as PlayerNode;
			}
			TargetNode = endNode;

			var crouchType = PlayerNodeLink.CrouchTypesEnum.Forward;
			var crouchSide = PlayerNodeLink.CrouchingSideEnum.Left;
			if (link != null)
			{
				var variants = link.crouchVariants;
				if (variants.Length > 0)
					crouchType = variants[UnityEngine.Random.Range(0, variants.Length)];
				crouchSide = link.crouchingSide;
			}

			float arrivalDistance = _player.nodeArrivalBehaviour.RequiredNodeArrivalDistance(endNode, crouchType, crouchSide);
			Vector3 last = points[points.Count - 1];
			Vector3 toEnd = endNode.transform.position - last;
			points.Add(endNode.transform.position - toEnd.normalized * Mathf.Min(arrivalDistance, toEnd.magnitude));

			_player.rootMotion.SetXZModeTrajectory(points.ToArray(), delegate(bool reached)
			{
				// The player is at the node: its arrival is told before the node change finishes.
				GameMessenger.Get<MessagePlayerArriveToNode>().Send(endNode);
				_player.nodeArrivalBehaviour.PerformNodeArrival(endNode, crouchType, crouchSide, delegate { Arrived(endNode); });
			});
		}

		private void Arrived(PlayerNode node)
		{
			CurrentNode = node;
			TargetNode = node;
			if (travelFinishedEvent != null)
				travelFinishedEvent(node);
		}

		private static PlayerNodeLink FindLink(UnitNode from, UnitNode to)
		{
			if (from == null)
				return null;
			foreach (var link in from.Links)
				if (link.LinkedNode == to)
					return link as PlayerNodeLink;
			return null;
		}
	}
}
