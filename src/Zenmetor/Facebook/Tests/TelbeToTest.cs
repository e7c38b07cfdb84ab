/*
 * A Unity MonoBehaviour that hooks the TelbetoClient singleton's events and writes its log
 * messages, disconnects and exceptions to the Unity console. It also holds static test state: a
 * set of player ids, the last login and player ids, and one shared StaticFacebookWrapper.
 * MakeChecks runs a check delegate and keeps any exception it throws, which is logged when the
 * component is disabled.
 */
using UnityEngine;
using zenmetor.Telbeto;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Zenmetor.Facebook.Tests
{
	public class TelbeToTest : MonoBehaviour
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() : base() {
				SetLoggerName( "GlobalLogger.TelbeToTest" );
			}
		}
		
		public static string fbId;
		public static string fbToken;
		public static string fbName;
		
		

		protected virtual void Awake()
		{
			LoggerSingleton<Logger>.SetLevel(LoggingLevel.verbose);
		}
		
		// Use this for initialization
		protected virtual void Start ()
		{
			// Handlers are removed before being added because Start and OnEnable both run on first
			// activation. This keeps each handler registered only once, since removing a delegate
			// that was never added does nothing.
			UnsubscribeFromTelbeToEvents();
			SubscribeToTelbeToEvents();
		}

		protected virtual void OnEnable()
		{
			UnsubscribeFromTelbeToEvents();
			SubscribeToTelbeToEvents();
		}
		
		protected virtual void OnDisable()
		{
			UnsubscribeFromTelbeToEvents();
			// Logs the exception kept by MakeChecks once, then clears it so the next disable does
			// not repeat it.
			if(ex != null)
			{
				Debug.LogError(ex.ToString());
				ex = null;
			}
		}
		
		protected virtual void OnDestroy()
		{
			UnsubscribeFromTelbeToEvents();
		}
		
		// Update is called once per frame
		protected virtual void Update ()
		{
			
		}
		
		protected virtual void SubscribeToTelbeToEvents()
		{
			TelbetoClient.Instance.OnConnected 				+= OnTelbetoConnected;
			TelbetoClient.Instance.OnException 				+= Handle_TelbetoException;
			TelbetoClient.Instance.OnLogMessage 				+= Handle_TelbetoLogMessage;
			TelbetoClient.Instance.OnDisconnectedWithDescription += Handle_TelbetoDisconnect;
		}
		
		protected virtual void UnsubscribeFromTelbeToEvents()
		{
			TelbetoClient.Instance.OnConnected 				-= OnTelbetoConnected;
			TelbetoClient.Instance.OnException 				-= Handle_TelbetoException;
			TelbetoClient.Instance.OnLogMessage 				-= Handle_TelbetoLogMessage;
			TelbetoClient.Instance.OnDisconnectedWithDescription -= Handle_TelbetoDisconnect;
		}

		protected virtual void OnTelbetoConnected( bool success )
		{

		}
		
		protected virtual void Handle_TelbetoLogMessage( string messageText, LogLevel logLevel, int systemId )
		{
			// Debug and info messages both go to Debug.Log. A level not listed here is not logged
			// at all.
			switch( logLevel )
			{
			case LogLevel.LOG_LEVEL_DEBUG:
				Debug.Log("CK3 TELBETO: " + messageText);
				break;
			case LogLevel.LOG_LEVEL_ERROR:
				Debug.LogError("CK3 TELBETO: " + messageText);
				break;
			case LogLevel.LOG_LEVEL_WARN:
				Debug.LogWarning("CK3 TELBETO: " + messageText);
				break;
			case LogLevel.LOG_LEVEL_INFO:
				Debug.Log("CK3 TELBETO: " + messageText);
				break;
			}			
		}
		
		protected virtual void Handle_TelbetoDisconnect( DisconnectReason reason, string description )
		{
			Debug.LogError("CK3 TELBETO DISCONNECTED: " + reason + ", description = " + description);
		}
		
		protected virtual void Handle_TelbetoException( Exception ex, List<StackFrame> stackFrames )
		{
			Debug.LogError("CK3 TELBETO EXCEPTION: " + ex);
		}
		
		public static HashSet<string> playerIDs = new HashSet<string>();
		/// <summary>
		/// Duplicate ids are ignored by the set, but each call still logs the id as an error entry.
		/// </summary>
		protected static void RegisterPlayerId(string id)
		{
			Debug.LogError("Registred player id:" + id);
			playerIDs.Add(id);
		}
		
		/// <summary>
		/// Created once with three empty strings when the class loads, and shared by every
		/// instance.
		/// </summary>
		public static StaticFacebookWrapper wrapper = new StaticFacebookWrapper(string.Empty, string.Empty, string.Empty);
		public static string lastLoginId;
		public static string lastPlayerId;
		
		private System.Exception ex = null;
		
		/// <summary>
		/// A null delegate is skipped. Each caught exception overwrites the previous one, so only
		/// the last failure before OnDisable is reported.
		/// </summary>
		protected void MakeChecks( Action checks )
		{
			try
			{
				if( checks != null )
				{
					checks();
				}
			}
			catch( System.Exception e )
			{
				this.ex = e;
			}
		}
	}
}
