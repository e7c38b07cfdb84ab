/*
 * On Awake, toggles simulated Facebook errors in the shared test wrapper, then passes.
 */
using UnityEngine;

namespace Zenmetor.Facebook.Tests
{
	public class SetSimulateFacebookError : MonoBehaviour 
	{
		
		public bool simulateError;
		
		void Awake()
		{
			TelbeToTest.wrapper.SetSimulateError( simulateError );
			IntegrationTest.Pass(gameObject);
		}
	}
}
