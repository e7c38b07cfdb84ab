/*
 * Announces that the player is moving and that the camera is not player-controlled, then at once
 * requests PlayerStateRun with the node given to SetTargetNode, which must be called before entry.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateMoveToNode : PlayerState,
		PlayerStateProperty.IMoving
	{
		private PlayerNode _targetNode;

		public void SetTargetNode(PlayerNode targetNode)
		{
			_targetNode = targetNode;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);

			GameMessenger.Get<MessagePlayerMoving>().Send(true);
			GameMessenger.Get<MessagePlayerControllCamera>().Send(false);

			RunToNode();
		}

		private void RunToNode()
		{
			GetState<PlayerStateRun>().SetTargetNode(_targetNode);
			StateNeedToBeChangedTo(new [] { typeof(PlayerStateRun) });
		}
	}	
}
