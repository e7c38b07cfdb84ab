using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The social server's client as the game sees it: the signed-in player's state, the
	/// notification delegates, and one method a request. TelbetoImpl is the implementation; the
	/// one created is Instance.
	/// </summary>
	public abstract class Telbeto
	{
		public delegate void OnLogoutDelegate();
		public delegate void OnMailMessageNotification(MailMessageNotification notification);
		public delegate void OnGroupMembershipModifiedNotification(GroupMembershipModifiedNotification notification);
		public delegate void OnGroupAttributesModifiedNotification(GroupAttributesModifiedNotification notification);
		public delegate void OnGroupInviteNotification(GroupInviteNotification notification);
		public delegate void OnGroupStateModifiedNotification(GroupStateModifiedNotification notification);
		public delegate void OnCustomGameServerNotification(CustomGameServerNotification notification);
		public delegate void OnReceivePrivateMessageNotification(ReceivePrivateMessageNotification notification);
		public delegate void OnReceiveRoomMessageNotification(ReceiveRoomMessageNotification notification);

		private static Telbeto _instance;

		public static Telbeto Instance
		{
			get
			{
				return _instance;
			}
		}

		protected Telbeto()
		{
			_instance = this;
			this.encryption = true;
			this.compression = true;
			this.loginType = LoginType.NONE;
			this.loginError = ErrorType.NO_ERROR;
		}

		public bool encryption;
		public bool compression;
		public PlayerInfo playerInfo;
		public string loginId;
		public string zenmetorId;
		public string emailAddress;
		public LoginType loginType;
		public ErrorType loginError;
		public string loginErrorDescription;

		protected OnMailMessageNotification onMailMessage;
		protected OnGroupMembershipModifiedNotification onGroupMembershipModified;
		protected OnGroupAttributesModifiedNotification onGroupAttributesModified;
		protected OnGroupInviteNotification onGroupInvite;
		protected OnGroupStateModifiedNotification onGroupStateModified;
		protected OnCustomGameServerNotification onCustomGameServer;
		protected OnReceivePrivateMessageNotification onReceivePrivateMessage;
		protected OnReceiveRoomMessageNotification onReceiveRoomMessage;

	}
}
