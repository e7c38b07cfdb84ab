using System;
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One chat room seen through an IChatAPI: joins and leaves it, posts messages to it, and keeps
	/// the messages that arrive in it, less those of players the filter hides. A message counts
	/// once however often it arrives (see ChatMessage.GetHashCode).
	/// </summary>
	public class ChatChannel
	{
		public enum State
		{
			NotJoined,
			Joining,
			Joined,
			Leaving
		}

		/// <summary>
		/// A send that the server asks to hold and resend is tried this many times in all.
		/// </summary>
		private const int MAX_TRIES_TO_SEND = 3;

		private readonly IChatAPI _api;
		private readonly List<IChatMessage> _messages = new List<IChatMessage>();
		private State _state = State.NotJoined;

		public event Action MessageReceived;
		public event Action StateChanged;

		public ChatChannel(string name, IChatAPI api)
		{
			Name = name;
			_api = api;
			_api.SubscribeToMessage(OnMessage);
		}

		public string Name { get; private set; }

		public State GetState()
		{
			return _state;
		}

		public IEnumerable<IChatMessage> GetMessages()
		{
			return _messages;
		}

		public void Join()
		{
			SetState(State.Joining);
			_api.JoinRoom(Name, message => SetState(message.succeeded ? State.Joined : State.NotJoined), null);
		}

		public void Leave(Action onLeft)
		{
			SetState(State.Leaving);
			_api.LeaveRoom(Name, message =>
			{
				SetState(State.NotJoined);
				if (onLeft != null)
				{
					onLeft();
				}
			}, null);
		}

		/// <summary>
		/// Asks which rooms the player is in, and joins this one again if the server no longer has
		/// the player in it.
		/// </summary>
		public void Refresh()
		{
			_api.GetJoinedRooms(message =>
			{
				if (message.succeeded && _state == State.Joined && !message.response.rooms.Contains(Name))
				{
					Join();
				}
			}, null);
		}

		public void SendMessage(IChatMessage message)
		{
			message.TriesToSendCount++;
			_api.SendRoomMessage(Name, message.Serialize(), sent =>
			{
				if (sent.failed && sent.response.action == ErrorAction.HOLD_AND_RESEND && message.TriesToSendCount < MAX_TRIES_TO_SEND)
				{
					SendMessage(message);
				}
			}, null);
		}

		/// <summary>
		/// Stops listening to the room; the channel is not used after this.
		/// </summary>
		public void Destroy()
		{
			_api.UnsubscribeFromMessage(OnMessage);
			MessageReceived = null;
			StateChanged = null;
		}

		private void OnMessage(object notification)
		{
			ReceiveRoomMessageNotification roomMessage = notification as ReceiveRoomMessageNotification;
			if (roomMessage == null || roomMessage.room != Name)
			{
				return;
			}
			ChatMessage message = ChatMessage.Deserialize(roomMessage.message);
			if (message == null || ChatPlayerFilter.Instance.PlayerIsHidden(message.GetPlayerId()))
			{
				return;
			}
			if (_messages.Exists(m => m.GetHashCode() == message.GetHashCode()))
			{
				return;
			}
			_messages.Add(message);
			if (MessageReceived != null)
			{
				MessageReceived();
			}
		}

		private void SetState(State state)
		{
			_state = state;
			if (StateChanged != null)
			{
				StateChanged();
			}
		}
	}
}
