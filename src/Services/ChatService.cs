/*
 * Connects chat to the rest of the game. StartUp picks an online or offline chat API from
 * Env.props.Online. A presenter set later through SetPresenter receives panel queries, resets and
 * clan notifications, and every one of these calls checks that a presenter exists first.
 */
using Zenmetor.ContractKiller3;
using zenmetor.Telbeto;
using UnityEngine;

namespace Services
{
	public class ChatService : Service
	{
		public const string CLAN_NOTIFICATION_MSG_TYPE = "CLAN_NOTIF";

		private ChatPresenter _presenter;

		public IChatAPI API
		{
			get;
			private set;
		}

		public ChatService()
		{
		}

		public bool IsPanelOpened()
		{
			return !(this._presenter == null) && this._presenter.IsPanelOpened();
		}

		public void SetPresenter(ChatPresenter presenter)
		{
			this._presenter = presenter;
		}

		public void Reset()
		{
			if (this._presenter != null)
			{
				this._presenter.Reset();
			}
		}

		public void SendClanChatNotification(string text, bool sendToAll)
		{
			ActionSequence actionSequence = new ActionSequence();
			// The sequence's first step tests that a presenter exists and has joined the clan
			// channel, ahead of the call that builds and sends the message.
			actionSequence.Add(new ActionTrigger(() => this._presenter != null && this._presenter.IsJoinedToClanChannel()));
			actionSequence.Add(new ActionCall(delegate
			{
				// The room is null, and the clan name becomes empty when the player is in no clan.
				ChatMessage message = ChatMessage.Create(null, Telbeto.Instance.playerInfo.nickName, Env.serverTime.UtcNow, text, Env.play.rules.GetPlayerLevel(), (!Env.clan.rules.IsInClan()) ? string.Empty : Env.clan.rules.GetClanName(), Telbeto.Instance.playerInfo.playerId, "CLAN_NOTIF");
				this._presenter.SendClanChatNotification(message, sendToAll);
			}));
			actionSequence.Start();
		}

		public override void StartUp()
		{
			base.StartUp();
			this.InitAPI();
		}

		private void InitAPI()
		{
			if (Env.props.Online)
			{
				this.API = new ChatAPITelbeTo();
				return;
			}
			this.API = new ChatAPIOffline();
		}
	}
}
