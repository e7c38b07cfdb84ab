/*
 * Moves the protagonist to a node and picks the state that follows arrival. OnEnter orders the
 * move unless alreadyRun is set, turns bomb activation off and clears any transparency effect.
 * Either an arrive message or a finished node change marks the state ready. Arrival chooses a
 * cover state, and a node change that comes after it chooses between waiting for a door and third
 * person.
 */
using UnityEngine;
using System;
namespace Zenmetor.ContractKiller3
{
	public class PlayerStateRun : PlayerState, Message.ISubscriber,
		MessagePlayerArriveToNode.ISubscriber,
		MessagePlayerNodeChangeFinished.ISubscriber,
		PlayerStateProperty.IMoving
	{
		private PlayerNode _targetNode;

		private bool _movementComplete;

		private bool _alreadyArrivedToNode;

		public PlayerStateRun()
		{
		}

		public void SetTargetNode(PlayerNode targetNode)
		{
			// Stores the end node that FindEndNode resolves, which need not be the node passed in.
			_targetNode = PlayerNode.FindEndNode(targetNode);
		}

		public bool alreadyRun
		{
			get;
			set;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
			GameMessenger.Get<MessagePlayerArriveToNode>().Subscribe(this);
			_movementComplete = false;
			_alreadyArrivedToNode = false;
			// A true alreadyRun skips ordering the move; OnExit resets the flag, so the next entry
			// orders the move again.
			if (!alreadyRun)
			{
				GetPlayerController().MoveToNode(_targetNode);
			}
			TransparencyController transparency = GetPlayerController().Protagonist.GetComponent<TransparencyController>();
			if (transparency != null)
			{
				transparency.enabled = false;
				transparency.ClearEffect();
			}
		}

		protected override void OnExit()
		{
			alreadyRun = false;
			GameMessenger.Get<MessagePlayerArriveToNode>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			GameMessenger.Get<MessagePlayerArriveToNode>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
			base.OnDestroy();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _movementComplete || _alreadyArrivedToNode;
		}

		public void OnPlayerNodeChangeFinished(PlayerNode node)
		{
			// Arrival was already seen, so a Finish node with at least one link waits for the
			// door. For example, a Finish node with zero links goes straight to third person.
			if (_movementComplete)
			{
				bool waitForDoor = _targetNode.Type == PlayerNode.NodeType.Finish;
				if (_targetNode.Links.Count == 0)
				{
					waitForDoor = false;
				}
				if (waitForDoor)
				{
					StateNeedToBeChangedTo(new Type[1]
					{
						typeof(PlayerStateWaitForDoor)
					});
				}
				else
				{
					StateNeedToBeChangedTo(new Type[1]
					{
						typeof(PlayerStateThirdPerson)
					});
				}
			}
			else
			{
				// No arrive message came first, so the finished node change is treated as arrival
				// at that node.
				OnPlayerArriveToNode(node);
				_alreadyArrivedToNode = true;
			}
		}

		public void OnPlayerArriveToNode(PlayerNode targetNode)
		{
			_movementComplete = true;
			// Uses the node from the message, which is also the one handed to
			// PlayerStateArriveToDoorCover.
			if (!targetNode.IsDoorNode)
			{
				StateNeedToBeChangedTo(new Type[1]
				{
					typeof(PlayerStateArriveToCover)
				});
			}
			else
			{
				this.GetState<PlayerStateArriveToDoorCover>().SetTargetNode(targetNode);
				StateNeedToBeChangedTo(new Type[1]
				{
					typeof(PlayerStateArriveToDoorCover)
				});
			}
		}
	}
}
