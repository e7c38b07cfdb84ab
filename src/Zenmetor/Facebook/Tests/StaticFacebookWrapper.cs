/*
 * In-memory FacebookWrapper for tests: it serves fixed credentials, tracks a logged-in flag and
 * can simulate failure. Changing the id, name or token clears the login, so Login must be called
 * again before status reports LOGGED_IN.
 */
using UnityEngine;
using zenmetor.Telbeto;
using System;

namespace Zenmetor.Facebook.Tests
{
	public class StaticFacebookWrapper : FacebookWrapper
	{
		private string _token;
		private string _userId;
		private string _userName;
		private bool _loggedIn;
		
		private bool _simulateError;
		
		public StaticFacebookWrapper( string fbId, string fbToken, string fbName )
		{
			_token = fbToken;
			_userId = fbId;
			_userName = fbName;
		}
		
		public void SetId( string id )
		{
			_userId = id;
			Logout();
		}
		
		public void SetName( string name )
		{
			_userName = name;
			Logout();
		}
		
		public void SetToken( string token )
		{
			_token = token;
			Logout();
		}

		public void SetSimulateError( bool value )
		{
			_simulateError = value;
		}
		
		#region FacebookWrapper implementation

		
		public string auth
		{
			get
				{
				return _token;
				}
		}
		
		public string id
		{
			get
				{
				return _userId;
				}
		}
		
		public string name
		{
			get
				{
				return _userName;
				}
		}
		
		/// <summary>
		/// A simulated error overrides the login flag: even after a successful Login, turning the
		/// error on makes status NOT_STARTED.
		/// </summary>
		public FacebookStatus status
		{
			get
				{
					if( _simulateError )
				{
							return FacebookStatus.NOT_STARTED;
				}
					return _loggedIn ? FacebookStatus.LOGGED_IN	
						: FacebookStatus.LOGIN_REQUIRED;
				}
		}
		
		/// <summary>
		/// Login succeeds unless an error is simulated; the stored flag and the callback result
		/// always agree, and a null callback is allowed.
		/// </summary>
		public void Login (Action<bool> onFacebookLoggedIn)
		{
			_loggedIn = !_simulateError;
			
			if (onFacebookLoggedIn != null)
				onFacebookLoggedIn(!_simulateError);
		}
		
		public void Logout ()
		{
			_loggedIn = false;
		}
		
		
		#endregion
	}
}
