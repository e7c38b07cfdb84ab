/*
 * Test-scene step that, on Awake, pushes the inspector-set user id, name and token into the shared
 * test wrapper, then passes.
 */
using UnityEngine;

namespace Zenmetor.Facebook.Tests
{
	public class SetFacebookCredentials : MonoBehaviour 
	{
		
		public string	userId;
		public string 	userName;
		public string 	userToken;
		
		// Use this for initialization
		void Awake () 
		{
			TelbeToTest.wrapper.SetId( userId );
			TelbeToTest.wrapper.SetName( userName );
			TelbeToTest.wrapper.SetToken( userToken );
			
			IntegrationTest.Pass(gameObject);
		}

	}
}
