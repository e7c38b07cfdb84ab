/*
 * Integration test of a device login: it logs out and waits for the logout callback, then logs in
 * again. In the login callback it checks success, DEVICE login type, no error, a login id and an
 * empty zenmetorId, then records the player and login ids and passes.
 */
using UnityEngine;
using zenmetor.Telbeto;

namespace Zenmetor.Facebook.Tests
{
	public class TelbetoDeviceLoginTest : TelbeToTest 
	{
		// Use this for initialization
		protected override void Start ()
		{
			base.Start();
			
			MakeChecks(()=>
			{
				// Logout must return true here; the test continues only from OnLogout.
				TestHelper.Check( gameObject, Telbeto.Instance.Logout( OnLogout ) );	//expecting callback 
			});
			
		}
		
		private void OnLogout()
		{
			MakeChecks(()=>
			{
				var rv = Telbeto.Instance.LogInToTelbeto( OnLoginFinished );
			});
		}
		
		private void OnLoginFinished( bool success )
		{
			MakeChecks(()=>
			{
				TestHelper.Check( gameObject, success );
				TestHelper.CheckEqual( gameObject, LoginType.DEVICE, Telbeto.Instance.loginType );
				TestHelper.CheckEqual( gameObject, ErrorType.NO_ERROR, Telbeto.Instance.loginError );
				TestHelper.Check( gameObject, !string.IsNullOrEmpty( Telbeto.Instance.LoginId ) );
				// A fresh device login has no zenmetorId yet.
				TestHelper.Check( gameObject, string.IsNullOrEmpty( Telbeto.Instance.zenmetorId ) ); //initially
				
				lastPlayerId = Telbeto.Instance.playerInfo.playerId;
				lastLoginId = Telbeto.Instance.loginId;
				RegisterPlayerId( lastPlayerId );
				
				IntegrationTest.Pass(gameObject);
				
			});
		}
	}
}
