/*
 * A tutorial step that shows the forward change-cover element and completes once a
 * player-changed-room message arrives after OnStart. OnStart resets the flag and subscribes, and
 * OnCleanup unsubscribes. The new room passed to the handler is ignored.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForRoomChangeFinished : TutorialStep, Message.ISubscriber, MessagePlayerChangedRoom.ISubscriber
	{
		private bool _roomChanged;

		public TutorialStep_WaitForRoomChangeFinished()
		{
		}

		protected override void OnStart()
		{
			Show(TutorialElements.ItemType.ChangeCoverForward);
			_roomChanged = false;
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _roomChanged;
		}

		public void OnPlayerChangedRoom(Room newRoom)
		{
			_roomChanged = true;
		}
	}
}
