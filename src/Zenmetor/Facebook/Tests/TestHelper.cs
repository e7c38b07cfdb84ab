/*
 * Assertion helpers for integration tests: a failed check reports the failure to IntegrationTest
 * and then throws, so the rest of the current check block does not run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Zenmetor.Facebook.Tests
{
	public static class TestHelper
	{
		public static void CheckEqual<T>( this GameObject go, T expected, T current )
		{
			// EqualityComparer handles nulls, so two null references count as equal without
			// throwing.
			if( !EqualityComparer<T>.Default.Equals( expected, current ) )
			{
				Fail( go, string.Format( "Expected value {0}, but got {1}", expected, current ) );
			}
		}
		
		public static void Check( this GameObject go, bool result, string reason = "" )
		{
			if( !result )
			{
				Fail( go, reason );
			}
		}
		
		private static void Fail( GameObject go, string reason )
		{
			IntegrationTest.Fail( go, reason ); 
			throw new IntegrationTestFailException( go, reason ); //In order to fail we need to trow exception
		}
	}
	
}
