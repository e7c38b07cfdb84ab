/*
 * Keeps one shared client for a raw-socket link to an edge server and drives its connection state,
 * the key-exchange handshake, login tracking, heartbeats and message dispatch. The host calls
 * Think regularly. Think runs Update, which copies the connection's state into ClientState, moves
 * to Authorized after a successful login response and drains the connection's queue. It then runs
 * LateUpdate, which polls conditional callbacks and then timeouts and heartbeats. Inbound messages
 * enter through OnEdgeMessage, which handles the handshake and internal notifications itself and
 * passes the rest to TriggerMessageDelegates for per-type and per-passthrough listeners. Send only
 * writes in the Connected or Authorized state, and nearly every entry point catches its own
 * exceptions and reports them through OnLogMessage or OnException.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Singleton reached only through Instance; Awake runs from the private constructor, and the
	/// finalizer calls OnDestroy, which disconnects.
	/// </summary>
	public class TelbetoClient
	{
		public delegate void OnConnectedDelegate(bool success);
		public delegate void OnMessageDelegate(object message);
		public delegate void OnDisconnectedDelegateWithDescription(DisconnectReason reason, string description);
		public delegate void OnExceptionDelegate(Exception ex, List<StackFrame> stackFrames);
		public delegate void OnLogMessageDelegate(string messageText, LogLevel logLevel, int systemId);
		public delegate void OnUtcHeartbeatDelegate(DateTime currentTime);
		public delegate void	TimeoutCallback();
		public delegate bool	ConditionalCallback();

		const int LOGID_SDK = 0;	// Log indexer for the SDK
		
		/// <summary>
		/// Set to null, and port to -1, whenever Connect catches an exception.
		/// </summary>
		public string 						host;										// A DNS name or IP address to connect to
		public string 						loadBalancerUrl;
		public int 							port = -1;									// A port to connect on
		public bool							redBlackLoginComplete = false;				// Tells the caller if the Red/Black login process is complete
		/// <summary>
		/// Overwritten from NewSessionResponse and forced false when the key exchange or new
		/// session step fails, always together with the shared Telbeto.Instance flag.
		/// </summary>
		public bool							allowEncryption = true;						// disable encryption for edge server (if enabled for LB)
		public bool							allowCompression = true;					// disable compression for edge server (if enabled for LB)
		/// <summary>
		/// Regenerated on every successful GetPublicKeyResponse and sent to the server only in
		/// RSA-encrypted form inside NewSessionRequest.
		/// </summary>
		public byte[]						sessionKey;									// 16 byte symmetric session key
		private string						publicKey = string.Empty;                   // RSA public key to encrypt session key
		/// <summary>
		/// Replaced by the reason text of each DisconnectionNotification and handed to
		/// OnDisconnectedWithDescription; Connect does not reset it, so a later disconnect reports
		/// the last text received.
		/// </summary>
		public string						disconnectReasonDescription = "(none)";		// Description for why the DisconnectionNotification message was sent
		
		/// <summary>
		/// Written by Update from connection.State and also directly by Connect, Disconnect and the
		/// edge callbacks; Send and CheckTimeouts decide what to do from it.
		/// </summary>
		private ClientState					state;										// Current state
		private EdgeConnection				connection;									// Connection object
		/// <summary>
		/// The latest response of each login kind is kept so that Update can deliver the matching
		/// one once, when the state first reaches Authorized.
		/// </summary>
		private AuthenticatePlayerResponse	apr;										// Stored here so we can access failureCode
		private CreatePlayerResponse		cpr;										// Stored here so we can access failureCode
		private AuthenticateFacebookPlayerResponse		afpr;							// Stored here so we can access failureCode
		private AuthenticateEmailPlayerResponse			aepr;							// Stored here so we can access failureCode
		private RegisterFacebookPlayerResponse			rfpr;							// Stored here so we can access failureCode
		private RegisterEmailPlayerResponse				repr;							// Stored here so we can access failureCode
		private AuthenticateSessionResponse             asr;                            // Stored here so we can access failureCode
		private AuthType					authTypeInProgress;							// Which auth method is currently in progress
		/// <summary>
		/// Set from the status of each login response in OnEdgeMessage; while it is true and the
		/// connection reports Connected, Update holds the state at Authorized.
		/// </summary>
		private bool						wasAuthorized = false;						// Stored here so we can break out of Authenticating state
		/// <summary>
		/// Always set together with wasAuthorized; OnEdgeMessage uses it to hold back a successful
		/// login response until Update delivers it.
		/// </summary>
		private bool						wasAuthenticated = false;					// Was successful in AuthenticatePlayer operation
		private bool						useWebSockets = false;						// true if we're going to connect using WebSockets
		
		private bool						initialHeartbeatSent = false;				// Whether we've sent our inital heartbeat after connecting yet 
		private bool						waitingForHeartbeatResponse = false;		// Whether we're waiting for a UTC time response from heartbear
		private bool						heartbeatRetrying = false;					// Whether our heartbeat is retrying on not
		/// <summary>
		/// Updated for every inbound message, not only heartbeat replies, so any traffic postpones
		/// the next heartbeat.
		/// </summary>
		private DateTime					lastRecvTime;								// The last time we received a message from Edge
		private DateTime					lastHeartbeatSentTime;						// The time we sent our last heartbeat (Use for timeout) 
		/// <summary>
		/// Example: if the last message arrived at 100 s and nothing more comes, CheckTimeouts
		/// sends a heartbeat on the first tick after 120 s.
		/// </summary>
		private long						heartbeatInterval				= 200000000L;	// 20 seconds (in ticks)
		/// <summary>
		/// Measured from lastHeartbeatSentTime; one unanswered heartbeat triggers a retry and an
		/// unanswered retry leads to a NetworkError disconnect.
		/// </summary>
		private long						hearbeatTimeout					= 75000000L;	// 7.5 seconds (in ticks)
		/// <summary>
		/// Tags heartbeat time requests; any GetCurrentUTCTimeResponse carrying this passthrough
		/// also fires OnUtcHeartbeat, on top of normal dispatch.
		/// </summary>
		private string						heartbeatPassthrough			= "heartbeat";
		
		/// <summary>
		/// All four connect listeners always receive the same flag at the same moment: false when
		/// the socket fails, true once the session handshake ends either way.
		/// </summary>
		public OnConnectedDelegate			OnConnected;								// Notification delegate - indicates success/failure
		public OnConnectedDelegate			OnConnectedForGetCurrentUTCTime;			// Notification delegate - indicates success/failure
		public OnConnectedDelegate			OnConnectedForForgotEmailPassword;			// Notification delegate - indicates success/failure
		public OnConnectedDelegate			OnConnectedForUpdateEmailPassword;			// Notification delegate - indicates success/failure
		public OnDisconnectedDelegateWithDescription	OnDisconnectedWithDescription;	// Notification delegate
		public OnExceptionDelegate			OnException;								// Notification delegate
		public OnLogMessageDelegate			OnLogMessage;								// Notification delegate
		public OnUtcHeartbeatDelegate		OnUtcHeartbeat;								// Notification delegate
		
		
		/// <summary>
		/// Kept as fields so the same delegate instances are attached to each new connection in
		/// Connect and detached again on reconnect or disconnect.
		/// </summary>
		private EdgeConnection.OnConnectDelegate			edgeConnectionConnectDelegate;
		private EdgeConnection.OnDisconnectDelegate			edgeConnectionDisconnectDelegate;
		private EdgeConnection.OnMessageDelegate			edgeConnectionMessageDelegate;
		private EdgeConnection.OnExceptionDelegate			edgeConnectionExceptionDelegate;
		private EdgeConnection.OnLogMessageDelegate			edgeConnectionLogMessageDelegate;
		
		/// <summary>
		/// Per-type subscribers; the HashSet keeps a delegate once per type, and dispatch looks up
		/// the exact runtime type of the message, so base-type entries are not matched.
		/// </summary>
		private Dictionary<Type, HashSet<OnMessageDelegate>>	callbacks;						// Holds all register callback functions
		/// <summary>
		/// One callback per passthrough string; registering again with the same string replaces the
		/// earlier callback.
		/// </summary>
		private Dictionary<string, OnMessageDelegate>			passthroughCallbacks;			// Holds all passthrough callbacks
		/// <summary>
		/// Keyed by passthrough; entries leave only when they fire or through
		/// UnregisterFromMessage, because a response does not remove its timeout.
		/// </summary>
		private Dictionary<string, TimeoutCallbackPair>			waitingTimeouts;				// Timeout callbacks
		/// <summary>
		/// Polled on each LateUpdate; a callback stays in the list until it returns true or throws.
		/// </summary>
		private List<ConditionalCallback>						conditions;						// Conditional callback
		
		/// <summary>
		/// Filled by MapTypeToAssembly, mapping a type's simple Name to its assembly-qualified
		/// name.
		/// </summary>
		public Dictionary<string, string>						typeAssemblies								// For message type -> assembly look up
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Pairs a callback with the absolute local DateTime.Now tick count at which CheckTimeouts
		/// fires it.
		/// </summary>
		public class TimeoutCallbackPair
		{
			public TimeoutCallback 	timeoutCallback;
			public long				time = 0;				// Time push callback fires
			
			public TimeoutCallbackPair(TimeoutCallback tc, long t)
			{
				timeoutCallback = tc;
				time = t;
			}
			/// <summary>
			/// Example: an interval of 2.5 gives 2.5 × 10,000,000 = 25,000,000 ticks added to the
			/// current tick count; any fraction of a tick is truncated by the long cast.
			/// </summary>
			public TimeoutCallbackPair(TimeoutCallback tc, float interval)
			{
				this.timeoutCallback = tc;
				this.time = (long) (interval * TimeSpan.TicksPerSecond) + DateTime.Now.Ticks;
			}
		}

		/// <summary>
		/// Records which kind of login response arrived last, so Update knows which stored response
		/// to deliver.
		/// </summary>
		private enum AuthType
		{
			AuthenticatePlayer = 0,
			CreatePlayer = 1,
			AuthenticateFacebookPlayer = 2,
			AuthenticateEmailPlayer = 3,
			RegisterFacebookPlayer = 4,
			RegisterEmailPlayer = 5,
			AuthenticateSession = 6,
		}

		/// <summary>
		/// Send writes only in Connected or Authorized; heartbeats run only in Authorized.
		/// </summary>
		private enum ClientState
		{
			Connecting = 0,
			Connected = 1,
			AuthenticationFailed = 2,
			Authorized = 3,
			Disconnecting = 4,
			Disconnected = 5,
		}

		/// <summary>
		/// Lock for the double-checked creation in Instance.
		/// </summary>
		static readonly object _instanceMutex = new object();
		static TelbetoClient _instance = null;
		/// <summary>
		/// Private so Instance is the only way to get the client; Awake builds the collections and
		/// the edge delegates.
		/// </summary>
		private TelbetoClient() { Awake(); }
		/// <summary>
		/// Any exception from the disconnect is logged here, because an exception escaping a
		/// finalizer would end the process.
		/// </summary>
		~TelbetoClient() 
		{ 
			try
			{
				OnDestroy();
			}
			catch (Exception e)
			{
				ADebug.LogError("DDD: TelbetoClient.OnDestroy -> " + e);
			}
		}

        /// <summary>
        /// The unlocked null test skips the lock once the instance exists, and the second test
        /// inside the lock stops two threads that both saw null from each constructing a client.
        /// </summary>
        public static TelbetoClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceMutex)
                    {
                        if (_instance == null)
                        {
                            _instance = new TelbetoClient(); 
                        }
                    }
                }

                return _instance;
            }
        }

		/// <summary>
		/// Read only by Connect, where true just logs a warning; a raw socket connection is created
		/// either way.
		/// </summary>
		public bool UseWebSockets
		{
			get
			{
				return useWebSockets;
			}
			set
			{
				useWebSockets = value;
			}
		}

		
		//
		// Constructor
		//
		protected void Awake()
		{
			// Starting Disconnected makes Send refuse to write until a connection reaches
			// Connected.
			state = ClientState.Disconnected;
			
			// store the edge connection callbacks so we can attach and detach from it as we handle the connect/disconnect process with LB
			edgeConnectionConnectDelegate = new EdgeConnection.OnConnectDelegate(OnEdgeConnect);
			edgeConnectionDisconnectDelegate = new EdgeConnection.OnDisconnectDelegate(OnEdgeDisconnect);
			edgeConnectionMessageDelegate = new EdgeConnection.OnMessageDelegate(OnEdgeMessage);
			edgeConnectionExceptionDelegate = new EdgeConnection.OnExceptionDelegate(OnEdgeConnectionException);
			edgeConnectionLogMessageDelegate = new EdgeConnection.OnLogMessageDelegate(OnEdgeConnectionLogMessage);
			
			// These collections are built once and survive reconnects; neither Connect nor a
			// disconnect clears subscriptions, passthrough callbacks, timeouts or conditions.
			callbacks = new Dictionary<Type, HashSet<OnMessageDelegate>>();
			passthroughCallbacks = new Dictionary<string, OnMessageDelegate>();
			waitingTimeouts = new Dictionary<string, TimeoutCallbackPair>();
			conditions = new List<ConditionalCallback>();
			
			typeAssemblies = new Dictionary<string, string>();
			
		}
		
		/// <summary>
		/// Public so callers can send their own exceptions to the same OnException listener; with
		/// no listener attached the exception is dropped.
		/// </summary>
		public void OnNonTelbetoException(Exception ex, List<StackFrame> stackFrames)
		{
			if(OnException != null)
				OnException(ex, stackFrames);
		}
		
		//
		// Update
		//
		protected void Update()
		{
			try
			{
				// The state on entry is captured so that the stored login response is delivered
				// only on the move into Authorized, and so that only real changes are logged.
				ClientState prevState = state;
				
				if (connection != null)
				{
					switch (connection.State)
					{
						// A connected link maps to Authorized once a login response reported
						// success, and to Connected otherwise.
						case EdgeConnection.ConnectionState.Connected:
						// If we're already authenticated - we haven't moved to the authorized state yet so do that now
						if (wasAuthorized == true)
						{
							// Example: a successful login response arrives and OnEdgeMessage
							// returns without dispatching it; the next Update sees wasAuthorized
							// true and prevState Connected, delivers the stored response once and
							// sets Authorized, so later ticks skip this block.
							if (prevState != ClientState.Authorized)
							{
								switch (authTypeInProgress)
								{
									case AuthType.AuthenticatePlayer :
										TriggerMessageDelegates(apr);
										break;
									case AuthType.CreatePlayer :
										TriggerMessageDelegates(cpr);
										break;
									case AuthType.AuthenticateFacebookPlayer :
										TriggerMessageDelegates(afpr);
										break;
									case AuthType.AuthenticateEmailPlayer :
										TriggerMessageDelegates(aepr);
										break;
									case AuthType.RegisterEmailPlayer :
										TriggerMessageDelegates(repr);
										break;
									case AuthType.RegisterFacebookPlayer :
										TriggerMessageDelegates(rfpr);
										break;
                                    case AuthType.AuthenticateSession :
                                        TriggerMessageDelegates(asr);
                                        break;
								}
							}
							
							state = ClientState.Authorized;
						}
						else
							state = ClientState.Connected;
						break;
						
						case EdgeConnection.ConnectionState.Connecting:
						state = ClientState.Connecting;
						break;
						
						case EdgeConnection.ConnectionState.Disconnected:
						state = ClientState.Disconnected;
						break;
						
						case EdgeConnection.ConnectionState.Disconnecting:
						state = ClientState.Disconnecting;
						break;
					}
					
					// Runs after the state has been copied, so the switch above reflects the
					// connection's state before this tick's queued work.
					connection.ProcessQueue();
				}
				
				if (prevState != state)
				{
					LogMessage("[TelbetoClient] Edge ConnectionState changed to: " + state, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
				}
			}
			catch (TelbetoException ex)
			{
				// Environment.StackTrace records where the exception was caught;
				// ExceptionDetailsToErrorLog strips its own capture frames from that text.
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				// The exception's trace runs from the throw site up to this method, and skipping
				// one frame starts the current trace at this method's caller, so joining the two
				// gives one list from throw site to outermost caller without repeating this
				// method.
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}

		//
		// OnDestroy
		// 
		protected void OnDestroy()
		{
			try
			{
				Disconnect();
			}
			catch (Exception e)
			{
				ADebug.LogError("DDD: TelbetoClient.Instance.OnDestroy -> " + e);
			}
		}
		
		/// <summary>
		/// Per-tick entry point for the host; Update must run before LateUpdate so conditions,
		/// timeouts and heartbeats are judged against the fresh state.
		/// </summary>
		public void Think()
		{
			Update(); LateUpdate();
		}

		
		// check if client is connected to a "rendezvous" server (not 100% necessary)
		public bool IsConnected()
		{
			// Before the first Connect, or after any disconnect callback has cleared the
			// connection, this reports false.
			if (connection != null)
			{
				return connection.IsConnected();
			}
			
			return false;
		}

		//
		// Connect
		// 
		public void Connect()
		{
			try
			{
				// Set before the old connection is dropped, so Send refuses writes while the new
				// link is set up.
				state = ClientState.Connecting;
				// Clear old stuff if there is any
				if (connection != null)
				{
					LogMessage("[TelbetoClient] Resetting the connection object in order to reconnect", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
					// Detaching the old delegates stops the discarded connection from calling back
					// into this client through these fields.
					connection.onConnectDelegate = null;
					connection.onDisconnectDelegate = null;
					connection.onMessageDelegate = null;
					connection.onExceptionDelegate = null;
					connection.onLogMessageDelegate = null;
					// The login flags are cleared so the new link starts logged out; otherwise
					// Update would jump straight to Authorized once it connects.
					wasAuthenticated = false;
					wasAuthorized = false;
					connection = null;
				}
				
				//Connection type by web socket
				if (UseWebSockets)
				{
					LogMessage("[TelbetoClient] WebSockets are not yet implemented in the SDK - reverting to RawSocket", LogLevel.LOG_LEVEL_WARN, LOGID_SDK);
				}
				
				// A raw socket connection is always created here.
				connection = new RawSocketConnection();		// Client to Server direct connection to Edge
				
				// Clean heartbeat flags make CheckTimeouts send the first heartbeat on the first
				// Authorized tick of the new link.
				ResetHeartbeatState();
				
				// Hook onto the new connection object
				connection.onConnectDelegate = edgeConnectionConnectDelegate;
				connection.onDisconnectDelegate = edgeConnectionDisconnectDelegate;
				connection.onMessageDelegate = edgeConnectionMessageDelegate;
				connection.onExceptionDelegate = edgeConnectionExceptionDelegate;
				connection.onLogMessageDelegate = edgeConnectionLogMessageDelegate;
				
				LogMessage("[TelbetoClient] Begin Connection Process", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
				
				// Connect to whatever the connection object points to
				connection.Connect();
			}
			catch(System.Net.Sockets.SocketException)
			{
				// Every failure path in Connect clears host and port through the singleton, which
				// is this same object.
				Instance.host = null;
				Instance.port = -1;

				LogMessage("[TelbetoClient] Caught SocketException trying to connect - device is likely offline", LogLevel.LOG_LEVEL_WARN, LOGID_SDK);
	
				// If the connection object already exists, this sets Disconnecting and asks it to
				// disconnect; otherwise only the heartbeat flags are reset.
				Disconnect();
			}
			catch (TelbetoException ex)
			{
				Instance.host = null;
				Instance.port = -1;

				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				Instance.host = null;
				Instance.port = -1;

				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}


		//
		// Disconnect
		//
		public void Disconnect()
		{
			// Public disconnects always report ClientInitiated; the heartbeat check uses the
			// private overload with NetworkError.
			Disconnect(DisconnectReason.ClientInitiated);
		}

		private void Disconnect(DisconnectReason reason)
		{
			try
			{
				// Heartbeat flags are reset even when there is no connection.
				ResetHeartbeatState();
				
				if (connection != null)
				{
					// The connection object is kept here; it is cleared only when OnEdgeDisconnect
					// arrives.
					state = ClientState.Disconnecting;
					connection.Disconnect(reason);
				}
			}
			catch (TelbetoException ex)
			{
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}

		//
		// SubscribeToMessage
		//
		public void SubscribeToMessage(Type type, OnMessageDelegate function)
		{
			try
			{
				LogMessage("[TelbetoClient] Subscribed to Message: " + type, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
				
				// The first subscriber for a type creates its set; adding the same delegate twice
				// for one type keeps one entry, so it fires once per message.
				if (callbacks.ContainsKey(type))
				{
					callbacks[type].Add(function);
				}
				else
				{
					HashSet<OnMessageDelegate> items = new HashSet<OnMessageDelegate>();
					items.Add(function);
					callbacks[type] = items;
				}
			}
			catch (Exception ex)
			{
				ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
			}
		}
		
		// register for listening on a single message (when you have multiple callbacks to a same type this provides a way to ensure one only)
		public void RegisterForMessage(string passthrough, OnMessageDelegate callback)
		{
			// There is no catch in this method, so a null callback throws from ToString before
			// anything is stored, and the exception reaches the caller.
			LogMessage("[TelbetoClient] Registered for Message: " + callback.ToString(), LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
			
			// Registering again with a passthrough already in use silently replaces the earlier
			// callback.
			if (passthroughCallbacks.ContainsKey(passthrough))
				passthroughCallbacks[passthrough] = callback;
			else 
				passthroughCallbacks.Add(passthrough, callback);
		}
		public void UnregisterFromMessage(string passthrough)
		{
			LogMessage("[TelbetoClient] Unregistered from Message with passthrough: " + passthrough, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
			
			if (!passthroughCallbacks.Remove(passthrough))
				LogMessage("[TelbetoClient] No callback registerd with that passthrough", LogLevel.LOG_LEVEL_WARN, LOGID_SDK);
			
			// Also drops any pending timeout for this passthrough, so it cannot fire after the
			// caller stops listening; Remove on a missing key does nothing.
			waitingTimeouts.Remove(passthrough); // still have to remove this in case timeout already triggered
		}

		
		//
		// UnsubscribeFromMessage
		//
		public void UnsubscribeFromMessage(Type type, OnMessageDelegate function)
		{
			try
			{
				LogMessage("[TelbetoClient] Unsubscribed from Message: " + type, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
				
				HashSet<OnMessageDelegate> items;
				// Removing an unknown type or delegate does nothing, and an emptied set stays in
				// the dictionary.
				if (callbacks.TryGetValue(type, out items))
				{
					items.Remove(function);
				}
			}
			catch (Exception ex)
			{
				ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
			}
		}
		
		//
		// MapTypeToAssembly
		//
		public void MapTypeToAssembly(Type type)
		{
			LogMessage("[TelbetoClient] Mapping type " + type.Name + " with assembly qualified name: " + type.AssemblyQualifiedName, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
			// Dictionary.Add throws on a second mapping with the same simple Name, even for types
			// from different namespaces; there is no catch here, so the exception reaches the
			// caller.
			typeAssemblies.Add( type.Name, type.AssemblyQualifiedName );
		}
		
		//
		// Send
		//
		public bool Send(object message)
		{
			try
			{
				// In Connecting, Disconnecting or Disconnected the message is dropped and false is
				// returned; this is why OnEdgeConnect sets Connected before sending its handshake
				// request.
				switch (state)
				{
					case ClientState.Connected:
					case ClientState.Authorized:
						// True means only that connection.Send returned without throwing.
						connection.Send(message);
						return true;
						
					default :
						return false;
				}
			}
			catch (TelbetoException ex)
			{
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
				
				return false;
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
				
				return false;
			}
		}

		//
		// LogMessage
		//
		public void LogMessage(string messageText, LogLevel logLevel, int systemId = 0)
		{
			// With no listener the text is discarded; a listener that throws is reported to
			// OnException rather than logged again, so logging cannot recurse into itself.
			if (OnLogMessage != null)
			{
				try
				{
					OnLogMessage(messageText, logLevel, systemId);
				}
				catch (Exception ex)
				{
					StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
					StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
					List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
					consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

					OnNonTelbetoException(ex, consolidatedStackFrames);
				}
			}
		}

        // Change our protocol now that we successfully received a NewSessionResponse.
        // We have to change on the edgeConnection thread instead of the main Unity thread because the OnConnected callback will cause
        // a new handshake to be sent from the Client, which can't be sent until we adjust our on the receive thread.
        private void OnNewSessionResponse(bool useNewProtocol)
        {
            try
            {
				if (useNewProtocol)
				{
	                connection.protocolVersion = 2;
				}
				
                // Listeners receive true on both the upgraded and the fallback path; false is
                // reported only by OnEdgeConnect when the socket itself fails.
                if (OnConnected != null)
                {
                    OnConnected(true);
                }
                if (OnConnectedForGetCurrentUTCTime != null)
                {
                    OnConnectedForGetCurrentUTCTime(true);
                }
                if (OnConnectedForForgotEmailPassword != null)
                {
                    OnConnectedForForgotEmailPassword(true);
                }
                if (OnConnectedForUpdateEmailPassword != null)
                {
                    OnConnectedForUpdateEmailPassword(true);
                }

            }
            catch (TelbetoException ex)
            {
                ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
            }
            catch (Exception ex)            // catch exceptions outside of Telbeto usage
            {
                StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
                StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
                List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
                consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

                OnNonTelbetoException(ex, consolidatedStackFrames);
            }
        }
		
		//
		// Private Methods
		//
		private void OnEdgeConnect(bool success)
		{
			try
			{
				// On failure every connect listener hears false, and no handshake request is sent.
				if (success == false)
				{
					if (OnConnected != null)
					{
						OnConnected(success);
					}
					if (OnConnectedForGetCurrentUTCTime != null)
					{
						OnConnectedForGetCurrentUTCTime(success);
					}
					if (OnConnectedForForgotEmailPassword != null)
					{
						OnConnectedForForgotEmailPassword(success);
					}
					if (OnConnectedForUpdateEmailPassword != null)
					{
						OnConnectedForUpdateEmailPassword(success);
					}

					LogMessage("[TelbetoClient] Unable to connect to Edge", LogLevel.LOG_LEVEL_ERROR, LOGID_SDK);
					
					// Connection to Edge failed when connecting directly
					state = ClientState.Disconnected;
				}
				else
				{
					// Connected must be set before sending, because Send drops messages in any
					// other state and Update may not have run yet.
					state = ClientState.Connected;
					
					// Send a public key request for a new session at protocol v2
					GetPublicKeyRequest pkr = new GetPublicKeyRequest(Config.clientSdkVersion);
					Send(pkr);
				}
			}
			catch (TelbetoException ex)
			{
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}
		
		private void OnEdgeConnectionException(Exception ex)
		{
			// For a TelbetoException only its wrapped exception is logged; the null trace leaves
			// out the environment-trace section of the report.
			if(ex is TelbetoException)
			{
				ExceptionDetailsToErrorLog(((TelbetoException)ex).exception, null);
			}
			else
			{
				ExceptionDetailsToErrorLog(ex, null);
			}
		}

		
		private void OnEdgeConnectionLogMessage(string messageText, LogLevel logLevel)
		{
			LogMessage(messageText, logLevel, LOGID_SDK);
		}
		
		//
		// OnEdgeDisconnect
		//
		private void OnEdgeDisconnect(DisconnectReason reason)
		{
			try
			{
				ResetHeartbeatState();
				
				// Clear these refs just in case the Client tries to reuse this object
				connection.onConnectDelegate = null;
				connection.onDisconnectDelegate = null;
				connection.onMessageDelegate = null;
				connection.onExceptionDelegate = null;
				connection.onLogMessageDelegate = null;
				
				// Clear out connection object
				connection = null;
				
				// clears the local flag indicating we have already been authorised
				wasAuthorized = false;
				wasAuthenticated = false;
				
				// start from the top
				state = ClientState.Disconnected;
				
				// Listeners receive the last DisconnectionNotification text, or "(none)" if none
				// has arrived since the client was created.
				if (OnDisconnectedWithDescription != null)
					OnDisconnectedWithDescription(reason, this.disconnectReasonDescription);
			}
			catch (TelbetoException ex)
			{
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}

		//
		// OnEdgeMessage
		//
		private void OnEdgeMessage(object message)
		{
			try
			{
				// Mark the last time that we received a message so we can determine inbound heartbeat timeout
				lastRecvTime = DateTime.Now;
				// Any inbound message counts as a sign the link is alive, so the outstanding and
				// retrying heartbeat flags are cleared here, not only on heartbeat replies.
				waitingForHeartbeatResponse = false;
				heartbeatRetrying = false;
				
				// All seven login response kinds are handled the same way: store the response, set
				// both login flags from its status, and record its kind for Update.
				if ((message is AuthenticatePlayerResponse) ||
					(message is CreatePlayerResponse) ||
					(message is AuthenticateFacebookPlayerResponse) ||
					(message is AuthenticateEmailPlayerResponse) ||
					(message is AuthenticateSessionResponse) ||
					(message is RegisterEmailPlayerResponse) ||
					(message is RegisterFacebookPlayerResponse))
				{
					// A successful response that arrives before Authorized is not dispatched here
					// but left for Update; a failed one, or one that arrives while already
					// Authorized, falls through to dispatch at the end.
					if (message is AuthenticatePlayerResponse)
					{
						apr = (AuthenticatePlayerResponse) message;
						if (apr.status == TelbetoResponseStatus.SUCCESS)
						{
                            wasAuthenticated = true;
							wasAuthorized = true;
						}
						else
						{
                            wasAuthenticated = false;
							wasAuthorized = false;
						}
						authTypeInProgress = AuthType.AuthenticatePlayer;
					}
					else if (message is CreatePlayerResponse)
					{
						cpr = (CreatePlayerResponse) message;
						if (cpr.status == TelbetoResponseStatus.SUCCESS)
						{
                            wasAuthenticated = true;
							wasAuthorized = true;
						}
						else
						{
                            wasAuthenticated = false;
							wasAuthorized = false;
						}
						authTypeInProgress = AuthType.CreatePlayer;
					}
					else if (message is AuthenticateFacebookPlayerResponse)
					{
						afpr = (AuthenticateFacebookPlayerResponse) message;
						if (afpr.status == TelbetoResponseStatus.SUCCESS)
						{
                            wasAuthenticated = true;
							wasAuthorized = true;
						}
						else
						{
                            wasAuthenticated = false;
							wasAuthorized = false;
						}
						authTypeInProgress = AuthType.AuthenticateFacebookPlayer;
					}
					else if (message is AuthenticateEmailPlayerResponse)
					{
						aepr = (AuthenticateEmailPlayerResponse) message;
						if (aepr.status == TelbetoResponseStatus.SUCCESS)
						{
                            wasAuthenticated = true;
							wasAuthorized = true;
						}
						else
						{
                            wasAuthenticated = false;
							wasAuthorized = false;
						}
						authTypeInProgress = AuthType.AuthenticateEmailPlayer;
					}
					else if (message is RegisterEmailPlayerResponse)
					{
						repr = (RegisterEmailPlayerResponse) message;
						if (repr.status == TelbetoResponseStatus.SUCCESS)
						{
                            wasAuthenticated = true;
							wasAuthorized = true;
						}
						else
						{
                            wasAuthenticated = false;
							wasAuthorized = false;
						}
						authTypeInProgress = AuthType.RegisterEmailPlayer;
					}
					else if (message is RegisterFacebookPlayerResponse)
					{
						rfpr = (RegisterFacebookPlayerResponse) message;
						if (rfpr.status == TelbetoResponseStatus.SUCCESS)
						{
                            wasAuthenticated = true;
							wasAuthorized = true;
						}
						else
						{
                            wasAuthenticated = false;
							wasAuthorized = false;
						}
						authTypeInProgress = AuthType.RegisterFacebookPlayer;
					}
                    else if (message is AuthenticateSessionResponse)
                    {
                        asr = (AuthenticateSessionResponse)message;
                        if (asr.status == TelbetoResponseStatus.SUCCESS)
                        {
                            wasAuthenticated = true;
                            wasAuthorized = true;
                        }
                        else
                        {
                            wasAuthenticated = false;
                            wasAuthorized = false;
                        }
                        authTypeInProgress = AuthType.AuthenticateSession;
                    }

					// If we're authenticated - the delegates are triggered once the authorized state is reached in Update()
					if(wasAuthenticated == true && state != ClientState.Authorized)
						return;	
				}
				else if (message is ServiceAttached)
				{
					// Only logged; unlike PlayerAuthorized and SessionNotification it still falls
					// through to normal dispatch.
					ServiceAttached sa = (ServiceAttached) message;
					
					LogMessage("[TelbetoClient] Received ServiceAttached: " + sa.serviceType, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
				}
				else if (message is PlayerAuthorized)
				{
					PlayerAuthorized pa = (PlayerAuthorized) message;
					
			 		LogMessage("[TelbetoClient] Received PlayerAuthorized message: \nPlayer: " + pa.playerId + "\nEdgeServerAddress: " + pa.edgeServerAddress , LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
					
					return; // We don't want to return this message to the calling code
				}
				else if (message is SessionNotification)
				{
					SessionNotification sn = (SessionNotification) message;
					LogMessage("[TelbetoClient] Received SessionNotification message: " + sn.session, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
					return; // We don't want to return this message to the calling code
				}
				else if (message is DisconnectionNotification)
				{
					DisconnectionNotification dn = (DisconnectionNotification) message;
                    LogMessage("[TelbetoClient] Received DisconnectionNotification! Reason: " + dn.reason, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
					// Stored for OnEdgeDisconnect; this branch does not close the connection
					// itself.
					disconnectReasonDescription = dn.reason;
					return; // We don't want to return this message to the calling code
				}
				else if (message is GetCurrentUTCTimeResponse)
				{
					((GetCurrentUTCTimeResponse)message).time = ((GetCurrentUTCTimeResponse)message).time.ToUniversalTime();
	
					// The time was converted to UTC before this check, so heartbeat listeners and
					// ordinary subscribers both get universal time; responses with other
					// passthroughs still reach normal dispatch.
					if (((GetCurrentUTCTimeResponse)message).passthrough == heartbeatPassthrough)
					{
						LogMessage("[TelbetoClient] Received heartbeat response (UTCTimeResponse)", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						
							waitingForHeartbeatResponse = false;
							if (heartbeatRetrying)
								heartbeatRetrying = false;
						
						if (OnUtcHeartbeat != null)
						{
							OnUtcHeartbeat(((GetCurrentUTCTimeResponse)message).time);
						}
					}
				}
				else if (message is GetPublicKeyResponse)
				{
					GetPublicKeyResponse pkr = (GetPublicKeyResponse) message;
					// Both a success status and a non-empty key are required; otherwise encryption
					// and compression are switched off and the handshake ends at once, still
					// telling listeners they are connected.
					if(pkr.status == PublicKeyStatus.SUCCESS && !string.IsNullOrEmpty(pkr.p))
					{
						publicKey = pkr.p;
						LogMessage("[TelbetoClient] Received GetPublicKeyResponse with public key: " + publicKey, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						
						// Generate symmetric encryption session key
						sessionKey = Encryption.GenerateSessionKey();
						LogMessage("[TelbetoClient] session key generated", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						
						// Encrypt the session key with the public key
						string encryptedKey = Encryption.EncryptRSA(publicKey, sessionKey);
						
						// Send a new session request for protocol v2, providing the encrypted session key
						NewSessionRequest nsr = new NewSessionRequest(Config.clientSdkVersion, encryptedKey);
						// The handshake continues in the NewSessionResponse branch when the server
						// answers.
						Send(nsr);
					}
					else
					{
						LogMessage("[TelbetoClient] Failed to receive public key from server, disabling encryption/compression/protocol-upgrade", LogLevel.LOG_LEVEL_ERROR, LOGID_SDK);
						allowEncryption = false;
						Telbeto.Instance.encryption = false;	// turn off encryption in Client for all future telbeto messages
						allowCompression = false;
						Telbeto.Instance.compression = false;	// turn off compression in Client for all future telbeto messages
						
						// Let the Client know that we're ready to authenticate
						OnNewSessionResponse(false);
					}
				}
				else if (message is NewSessionResponse)
				{
					NewSessionResponse nsr = (NewSessionResponse) message;
					if(nsr.status == SessionStatus.SUCCESS)
					{
						((NewSessionResponse)message).t = ((NewSessionResponse)message).t.ToUniversalTime();
						nsr.t = nsr.t.ToUniversalTime();
						LogMessage("[TelbetoClient] Received NewSessionResponse with serverTime: " + nsr.t + ", allowEncryption: " + nsr.e + ", allowCompression: " + nsr.c, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						// The server's flags overwrite the local ones; the shared Telbeto.Instance
						// flags are only ever turned off here, never back on.
						allowEncryption = nsr.e;
						allowCompression = nsr.c;
	
						if (allowEncryption == false)
						{
							Telbeto.Instance.encryption = false;	// turn off encryption in Client for all future telbeto messages
							LogMessage("[TelbetoClient] disabling encryption because Server told us to", LogLevel.LOG_LEVEL_WARN, LOGID_SDK);
						}
						if (allowCompression == false)
						{
							Telbeto.Instance.compression = false;	// turn off compression in Client for all future telbeto messages
							LogMessage("[TelbetoClient] disabling compression because Server told us to", LogLevel.LOG_LEVEL_WARN, LOGID_SDK);
						
						}
						
						// The server time from the session response reaches OnUtcHeartbeat before
						// any heartbeat has been sent.
						if (OnUtcHeartbeat != null)
						{
							OnUtcHeartbeat(nsr.t);
						}
	
						// Let the Client know that we're ready to authenticate
						OnNewSessionResponse(true);
					}
					else
					{
						LogMessage("[TelbetoClient] NewSessionResponse message returned FAILURE status, disabling encryption/compression/protocol-upgrade", LogLevel.LOG_LEVEL_ERROR, LOGID_SDK);
						allowEncryption = false;
						Telbeto.Instance.encryption = false;	// turn off encryption in Client for all future telbeto messages
						allowCompression = false;
						Telbeto.Instance.compression = false;	// turn off compression in Client for all future telbeto messages
	
						// Let the Client know that we're ready to authenticate
						OnNewSessionResponse(false);
					}
				}
				else if(message is ErrorResponse)
				{
					LogMessage("[TelbetoClient] Received ErrorResponse, meaning there was a duplicate request (which will timeout)", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
					// An ErrorResponse is never dispatched, so its request gets no passthrough
					// callback and only a SetTimeout registered for it, if any, will fire.
					return;
				}
				
				// Reached by every message not returned early above, including failed login
				// responses and the handshake responses.
				TriggerMessageDelegates(message);
			}
			catch (TelbetoException ex)
			{
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}

		//
		// TriggerMessageDelegates
		//
		private void TriggerMessageDelegates(object message)
		{
			// Find the generic callback funcs - and call it if we have one
			HashSet<OnMessageDelegate> items;
			// The lookup uses the exact runtime type, so a subscriber registered for a base type
			// is not called.
			if (callbacks.TryGetValue(message.GetType(), out items))
			{
				// ToList copies the set so a delegate can subscribe or unsubscribe during dispatch
				// without breaking the loop; each delegate's exception is logged and the rest
				// still run.
				foreach (var item in items.ToList())
				{
					try
					{
						LogMessage("[TelbetoClient] Triggering Notification delegate", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						item(message);
					}
					catch (Exception ex)
					{
						ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
					}
				}
			}
			// Some messages don't have a passthrough, so check whether this type can carry one.
			if(typeof(AbstractTelbetoResponseMessage).IsAssignableFrom(message.GetType()))
			{
				// Response types are read as AbstractTelbetoMessage to get their passthrough; a
				// null passthrough is only logged as a warning.
				if(((AbstractTelbetoMessage)message).passthrough == null)
				{
					LogMessage("[TelbetoClient] Message passthrough set to null:\n" + message.ToString(), LogLevel.LOG_LEVEL_WARN, LOGID_SDK);
				}
				else
				{
					OnMessageDelegate otherFunc;
					// The passthrough callback stays registered after it fires, and a matching
					// SetTimeout is not cancelled; UnregisterFromMessage removes both.
					if (passthroughCallbacks.TryGetValue(((AbstractTelbetoMessage)message).passthrough, out otherFunc))
					{
						try
						{
							LogMessage("[TelbetoClient] Triggering response message delegate", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
							otherFunc(message);
						}
						catch (Exception ex)
						{
							ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
						}
					}
				}
			}
		}

		// 
		// Reset our heartbeat state
		// 
		public void ResetHeartbeatState()
		{
			// Clearing initialHeartbeatSent makes CheckTimeouts send a heartbeat on the first
			// Authorized tick after the reset.
			waitingForHeartbeatResponse = false;
			heartbeatRetrying = false;
			initialHeartbeatSent = false;
		}
		
		// 
		// Set a telbeto client callback to fire after a set amount of time, triggered via normal Update()
		//
		public void SetTimeout(TimeoutCallback timeoutCallback, float interval, string passthrough)
		{
			try
			{
				// A null callback is only logged and nothing is stored.
				if (timeoutCallback == null)
				{
					LogMessage("[TelbetoClient] SetTimeout - timeoutCallback set to null", LogLevel.LOG_LEVEL_WARN, LOGID_SDK);
					return;
				}
				
				LogMessage("[TelbetoClient] SetTimeout - interval: " + interval, LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
				
				// The key is the passthrough of the request being timed; a key already waiting
				// makes Add throw ArgumentException, which is reported to OnException, and the
				// earlier timeout stays in place.
				waitingTimeouts.Add(passthrough, new TimeoutCallbackPair(timeoutCallback, interval));
			}
			catch (TelbetoException ex)
			{
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}

		// 
		// Check for timeouts
		//
		private void CheckTimeouts()
		{
			/* Timeout handling - expects server to disconnect if no message is received in 30s
			 * The server will send a UTCTimeResponse it if gets an empty TCP packet, then when 
			 * the client receives a response to its empty packet, it knows it hasn't been timed
			 * out.
			 * 
			 * Algorithm:
			 * 
			 * 1) We haven't sent a message in a while, but nothing is outstanding
			 * 		a) We haven't sent our initial heartbeat yet
			 * 		b) OR We haven't received anything for the heartbeat interval
			 * 		then send another
			 * 
			 * 2) We have outstanding heartbeat request and we didn't get a response
			 * 		a) No Response received - let's retry the heartbeat
			 * 		b) Response still not receievd for retry heartbeat - Disconnect
			 */
			
			// Check if any callback objects with delayed timeouts fired just now
			long cur = DateTime.Now.Ticks;
			// At most one expired timeout is handled per call; for example, two timeouts due at
			// the same moment fire on two successive ticks.
			foreach (KeyValuePair<string, TimeoutCallbackPair> kvp in waitingTimeouts)
			{
				if (kvp.Value.time <= cur)
				{
					try
					{
						// The callback runs before the heartbeat logic, and the finally below
						// removes the entry even if the callback throws.
						kvp.Value.timeoutCallback();
						
						
						LogMessage("[TelbetoClient] Request timed out, so let's skip ahead to a 'retry' heartbeat", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						// Treat timeout event as being bad and immediately attempt a retry heartbeat
						// or wrap up everything if we're already retrying
						if (!heartbeatRetrying)
						{
							// Setting heartbeatRetrying before sending means that if this
							// heartbeat also goes unanswered past the timeout, the client
							// disconnects instead of retrying again.
							heartbeatRetrying = true;
							SendHeartbeat();
						}
						else
						{
							LogMessage("[TelbetoClient] Nevermind last log, heartbeat is already retrying so no need", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						}
					}
					catch (TelbetoException ex)
					{
						ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
					}
					catch (Exception ex)
					{
						StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
						StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
						List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
						consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

						OnNonTelbetoException(ex, consolidatedStackFrames);
					}
					finally
					{
						// Removing the entry inside the foreach is why the loop breaks right
						// after; continuing would throw on the changed dictionary.
						waitingTimeouts.Remove(kvp.Key);
					}
					break; // Don't want to modify collection below once iterator is destroyed
				}
			}
			
			// Heartbeats run only while Authorized; in every other state only timeouts are
			// checked.
			if (state == ClientState.Authorized)
			{
				// If we haven't sent our inital heartbeat yet OR
				//   If we're not waiting for a response, and its been a while, send a heartbeat
				if (!initialHeartbeatSent || (!waitingForHeartbeatResponse && (cur > (lastRecvTime.Ticks + heartbeatInterval))))
				{
					if (!initialHeartbeatSent)
						initialHeartbeatSent = true;
					// Example: with lastRecvTime at 100 s and no heartbeat outstanding, nothing is
					// sent at 119 s, and a heartbeat goes out on the first tick after 120 s.
					LogMessage("[TelbetoClient] Sending heartbeat..", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
					SendHeartbeat();
				}
				// If we are waiting for a heartbeat then we've got a timeout built after the response...
				else if (waitingForHeartbeatResponse && ((cur - lastHeartbeatSentTime.Ticks) > hearbeatTimeout))
				{
					// If we tried it twice now, assume that we've lost connection with the server
					if (heartbeatRetrying)
					{
						// Example: a heartbeat sent at 50 s gets no reply, so after 57.5 s a retry
						// is sent and lastHeartbeatSentTime restarts; if that also gets no reply,
						// the client disconnects after about 65 s.
						waitingForHeartbeatResponse = false;
						
						LogMessage("[TelbetoClient] No heartbeat response received twice in a row, assume we're disconnected", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
					
						Disconnect(DisconnectReason.NetworkError);
					}
					else
					{
						LogMessage("[TelbetoClient] No heartbeat response received - retrying..", LogLevel.LOG_LEVEL_DEBUG, LOGID_SDK);
						heartbeatRetrying = true;
						SendHeartbeat();
					}	
				}
			}
		}
		
		//
		// SendHeartbeat
		//
		private void SendHeartbeat()
		{
			// Send new heartbeat and record time so we can set a timeout
			lastHeartbeatSentTime = DateTime.Now;
			// The flag is set before Send and stays set even if Send refuses, so an unsent
			// heartbeat is still counted as unanswered.
			waitingForHeartbeatResponse = true;
			Send(new GetCurrentUTCTimeRequest(heartbeatPassthrough));
		}
		
		//
		// CheckConditions
		//
		private void CheckConditions()
		{
			// Loop backwards so that we can remove from the conditions when we need to.
			for (int i = (conditions.Count - 1); i >= 0; --i)
			{
				// Walking from the end lets RemoveAt(i) run without shifting entries not yet
				// visited; a condition that returns true or throws is removed, and one that
				// returns false is polled again next tick.
				bool remove = false; // whether or not to remove condition
				try
				{
					// A condition added while this loop runs is appended past the current index
					// and is first checked on the next tick.
					remove = conditions[i]();
				}
				catch (TelbetoException ex)
				{
					remove = true;
					
					// Write error into log for monitor app etc. Dump errors to log.
					ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
				}
				catch (Exception ex)            // catch exceptions outside of Telbeto usage
				{
					remove = true;
					
					StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
					StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
					List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
					consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function
					
					OnNonTelbetoException(ex, consolidatedStackFrames);
				}
				// Always using a try/finally since I don't care about exceptions here and want them to remove the bad condition
				finally
				{
					if (remove == true)
					{
						conditions.RemoveAt(i);
					}
				}
			}
		}
		
		//
		// AddConditionalCallback
		//
		public void AddConditionalCallback(ConditionalCallback conditionalCallback)
		{
			try
			{
				// Null is ignored; Contains compares delegates by target and method, so adding the
				// same method of the same object twice keeps one entry.
				if (conditionalCallback == null)
					return;
				
				// No duplicates..
				if (!conditions.Contains(conditionalCallback))
					conditions.Add(conditionalCallback);
			}
			catch (TelbetoException ex)
			{
				// Write error into log for monitor app etc. Dump errors to log.
				ExceptionDetailsToErrorLog(ex.exception, Environment.StackTrace);
			}
			catch (Exception ex)            // catch exceptions outside of Telbeto usage
			{
				StackTrace currentStackTrace = new StackTrace(1, true);      // create a frame for this function
				StackTrace exStackTrace = new StackTrace(ex, true);           // create a frame from the exception
				List<StackFrame> consolidatedStackFrames = exStackTrace.GetFrames().ToList();   // start with the stack frames from the exception
				consolidatedStackFrames.AddRange(currentStackTrace.GetFrames().ToList());       // the end the stack frames from this function

				OnNonTelbetoException(ex, consolidatedStackFrames);
			}
		}
		
		//
		// LateUpdate
		//
		private void LateUpdate()
		{
			// Conditions are checked before timeouts, and both run after Update has refreshed the
			// state.
			CheckConditions();
			CheckTimeouts();
		}
		
		//
		// ExceptionDetailsToErrorLog
		//
		public void ExceptionDetailsToErrorLog(Exception ex, string stackTrace)
		{
			// The stack trace can be trimmed of references to internal Telbeto logic
			if (!string.IsNullOrEmpty(stackTrace))
			{
				// Each pattern deletes whole lines that name these methods, so frames from the
				// trace capture and exception forwarding are kept out of the logged trace.
				stackTrace = Regex.Replace(stackTrace, @"(?m)^.*get_StackTrace.*\n*", String.Empty, RegexOptions.Multiline); 
				stackTrace = Regex.Replace(stackTrace, @"(?m)^.*OnEdgeConnectionException.*\n*", String.Empty, RegexOptions.Multiline); 
				stackTrace = Regex.Replace(stackTrace, @"(?m)^.*ExceptionEvent.*\n*", String.Empty, RegexOptions.Multiline);
			}
			
			var exDetails = new System.Text.StringBuilder();
			// Any extra text stored under the Details key of ex.Data is placed first in the
			// report.
			if (!string.IsNullOrEmpty((string) ex.Data["Details"]))
				exDetails.AppendLine((string) ex.Data["Details"]);
			exDetails.AppendLine("Exception type: " + ex.GetType());
			exDetails.AppendLine("Details: " + ex.Message);
			if (!string.IsNullOrEmpty(stackTrace))
				exDetails.AppendLine("Environment stack trace (where exception was caught): " + stackTrace);
			exDetails.AppendLine("Exception stack trace: " + ex.StackTrace);
			// The report goes out through LogMessage at error level, so it is lost when no
			// OnLogMessage listener is attached.
			LogMessage(exDetails.ToString(), LogLevel.LOG_LEVEL_ERROR, LOGID_SDK);
		}
	}
}
