using UnityEngine;
using System;

namespace Zenmetor.Facebook.Tests
{
	public class IntegrationTestFailException : Exception
	{
		/// <summary>
		/// The failing GameObject appears in the message, for example "Integration test Foo failed:
		/// reason".
		/// </summary>
		public IntegrationTestFailException( GameObject go, string reason = "" )
			: base( string.Format("Integration test {0} failed: {1}", go, reason )) //In order to fail we need to trow exception
		{
			
		}
	}
}
