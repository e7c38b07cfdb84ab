/*
 * Routes available-direction messages to the forward and side arrows, with a visible side arrow
 * taking precedence. A forward direction arms the forward arrow only while the side arrow is
 * hidden. A direction matching the side arrow's cover side arms that arrow, and clears the forward
 * arrow once the side arrow is visible.
 */
using UnityEngine;

using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
    public class MovementButtons : MonoBehaviour, Message.ISubscriber, MessageAvailableDirectionsChanged.ISubscriber
    {
		public MovementButton ForwardArrow;
		public MovementButton SideArrow;

		private void Awake()
		{
			GameMessenger.Get<MessageAvailableDirectionsChanged>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessageAvailableDirectionsChanged>().Unsubscribe(this);
		}

		public void OnAvailableDirectionsChanged(PlayerNodeLink.SideType side, PlayerNode node)
		{
			if (side == PlayerNodeLink.SideType.Forward)
			{
				if (SideArrow.Visible)
				{
					ForwardArrow.SetNode(null);
				}
				else
				{
					ForwardArrow.SetNode(node);
				}
			}

			if (side == SideArrow.CoverSide)
			{
				SideArrow.SetNode(node);
				if (SideArrow.Visible)
				{
					ForwardArrow.SetNode(null);
				}
			}
		}
    }
}
