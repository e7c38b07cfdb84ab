/*
 * Connect starts an asynchronous connect. On success, OnConnected creates an auto-flushing writer
 * and a background thread that runs Read. Every callback, whether it comes from the connect
 * thread, the reader thread or the caller, goes into _events under _mutex and runs only when the
 * game calls ProcessQueue. Closed reports a disconnection once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using LitJson;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// A TCP link to the client's host and port. Each message travels as one line: its type name,
	/// a space, and its fields as JSON. A reader thread queues what arrives, and ProcessQueue hands
	/// it on from the game's thread.
	/// </summary>
	public class RawSocketConnection : EdgeConnection
	{
		private TcpClient _client;
		private StreamWriter _writer;
		/// <summary>
		/// Pending callbacks; this queue is touched only under _mutex.
		/// </summary>
		private readonly Queue<Action> _events = new Queue<Action>();
		private readonly object _mutex = new object();

		public override void Connect()
		{
			string host = TelbetoClient.Instance.host;
			int port = TelbetoClient.Instance.port;
			this.State = ConnectionState.Connecting;
			// Port 0 passes this check. The failure is queued rather than invoked, so it still
			// arrives through ProcessQueue like every other callback.
			if (string.IsNullOrEmpty(host) || port < 0)
			{
				this.State = ConnectionState.Disconnected;
				this.Enqueue(() => this.onConnectDelegate?.Invoke(false));
				return;
			}
			this._client = new TcpClient();
			this._client.BeginConnect(host, port, this.OnConnected, null);
		}

		private void OnConnected(IAsyncResult result)
		{
			try
			{
				this._client.EndConnect(result);
				NetworkStream stream = this._client.GetStream();
				this._writer = new StreamWriter(stream);
				// Each WriteLine reaches the socket at once, with no separate flush.
				this._writer.AutoFlush = true;
				// Background, so the reader thread does not keep the process alive.
				new Thread(() => this.Read(new StreamReader(stream))) { IsBackground = true }.Start();
				this.State = ConnectionState.Connected;
				this.Enqueue(() => this.onConnectDelegate?.Invoke(true));
			}
			catch (Exception ex)
			{
				this.State = ConnectionState.Disconnected;
				this.Enqueue(() =>
				{
					this.onExceptionDelegate?.Invoke(ex);
					this.onConnectDelegate?.Invoke(false);
				});
			}
		}

		private void Read(StreamReader reader)
		{
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int space = line.IndexOf(' ');
					// For "GetDocumentsResponse {...}" the name is GetDocumentsResponse. A line
					// with no space is all name and is parsed as an empty JSON object.
					string typeName = space < 0 ? line : line.Substring(0, space);
					string assemblyName;
					// An entry in typeAssemblies supplies a full type name to load; otherwise the
					// name is looked up in this namespace.
					Type type = TelbetoClient.Instance.typeAssemblies.TryGetValue(typeName, out assemblyName) ? Type.GetType(assemblyName) : Type.GetType("zenmetor.Telbeto." + typeName);
					if (type == null)
					{
						this.Enqueue(() => this.onLogMessageDelegate?.Invoke("[RawSocketConnection] Unknown message type: " + typeName, LogLevel.LOG_LEVEL_WARN));
						continue;
					}
					object message = JsonMapper.ToObject(space < 0 ? "{}" : line.Substring(space + 1), type);
					this.Enqueue(() => this.onMessageDelegate?.Invoke(message));
				}
				// ReadLine returning null means the far end closed the stream.
				this.Closed(DisconnectReason.ServerDisconnected);
			}
			catch (Exception)
			{
				// A read that fails while Disconnect is under way is reported as ClientInitiated.
				// Any other failure, including one thrown by JsonMapper, is reported as
				// NetworkError.
				this.Closed(this.State == ConnectionState.Disconnecting ? DisconnectReason.ClientInitiated : DisconnectReason.NetworkError);
			}
		}

		private void Closed(DisconnectReason reason)
		{
			// Once State is Disconnected, further calls report nothing.
			if (this.State == ConnectionState.Disconnected)
			{
				return;
			}
			this.State = ConnectionState.Disconnected;
			this.Enqueue(() => this.onDisconnectDelegate?.Invoke(reason));
		}

		public override void Disconnect(DisconnectReason reason)
		{
			if (this._client == null)
			{
				// With no client there is nothing to close, only the report to queue.
				this.Closed(reason);
				return;
			}
			this.State = ConnectionState.Disconnecting;
			this._client.Close();
			this.Closed(reason);
		}

		public override void Send(object message)
		{
			// One line per message: the class name, a space, then JsonMapper's JSON of its public
			// members, matching how Read splits lines. This needs a completed connection, since
			// _writer is set only in OnConnected.
			this._writer.WriteLine(message.GetType().Name + " " + JsonMapper.ToJson(message));
		}

		public override void ProcessQueue()
		{
			while (true)
			{
				Action next;
				lock (this._mutex)
				{
					if (this._events.Count == 0)
					{
						return;
					}
					next = this._events.Dequeue();
				}
				// Runs outside the lock, so a callback may enqueue more work or send. Anything it
				// adds runs in this same call.
				next();
			}
		}

		private void Enqueue(Action action)
		{
			lock (this._mutex)
			{
				this._events.Enqueue(action);
			}
		}
	}
}
