using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The link to the edge server. The client hooks its delegates on, calls Connect, Send and
	/// Disconnect, and calls ProcessQueue each update so that what arrived is handed on from the
	/// game's thread.
	/// </summary>
	public abstract class EdgeConnection
	{
		public delegate void OnConnectDelegate(bool success);
		public delegate void OnDisconnectDelegate(DisconnectReason reason);
		public delegate void OnMessageDelegate(object message);
		public delegate void OnExceptionDelegate(Exception ex);
		public delegate void OnLogMessageDelegate(string messageText, LogLevel logLevel);

		public enum ConnectionState
		{
			Connecting,
			Connected,
			Disconnecting,
			Disconnected
		}

		public OnConnectDelegate onConnectDelegate;
		public OnDisconnectDelegate onDisconnectDelegate;
		public OnMessageDelegate onMessageDelegate;
		public OnExceptionDelegate onExceptionDelegate;
		public OnLogMessageDelegate onLogMessageDelegate;

		public int protocolVersion = 1;

		public ConnectionState State
		{
			get;
			protected set;
		}

		protected EdgeConnection()
		{
			this.State = ConnectionState.Disconnected;
		}

		public bool IsConnected()
		{
			return this.State == ConnectionState.Connected;
		}

		public abstract void Connect();

		public abstract void Disconnect(DisconnectReason reason);

		public abstract void Send(object message);

		public abstract void ProcessQueue();
	}
}
