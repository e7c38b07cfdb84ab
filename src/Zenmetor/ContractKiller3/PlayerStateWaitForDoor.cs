/*
 * Player state that waits for a door to open, then targets the first link of the current node and
 * switches to the run state.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.PlayerStateProperty;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateWaitForDoor : PlayerState,
		Message.ISubscriber,
		MessageDoorOpened.ISubscriber,
		IAbleToSwitchWeapon
	{
		private bool _doorOpened;

		public PlayerStateWaitForDoor()
		{
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			_doorOpened = false;

			GameMessenger.Get<MessageDoorOpened>().Subscribe(this);
			PlayOpenDoorAnimation();
		}

		protected override void OnExit()
		{
			GameMessenger.Get<MessageDoorOpened>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			OnExit();
			base.OnDestroy();
		}

		/// <summary>
		/// Ready only after the door message has arrived.
		/// </summary>
		public override bool IsStateReadyToSwitch()
		{
			return _doorOpened;
		}

		/// <summary>
		/// Reacts to any door-open message, whichever room it carries.
		/// </summary>
		public void OnDoorOpened(Room room)
		{
			// Set before the switch request so IsStateReadyToSwitch already returns true.
			_doorOpened = true;
			MoveToNextNode();
		}

		private void MoveToNextNode()
		{
			UnitNode currentNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
			// The run always follows the current node's first link.
			PlayerNode nextNode = currentNode.Links[0].LinkedNode as PlayerNode;

			GetState<PlayerStateRun>().SetTargetNode(nextNode);
			StateNeedToBeChangedTo(typeof(PlayerStateRun));
		}

		private void PlayOpenDoorAnimation()
		{
		}
	}
}
