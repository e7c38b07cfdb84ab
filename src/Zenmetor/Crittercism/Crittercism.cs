using System;
using UnityEngine;

namespace Zenmetor.Crittercism
{
	/// <summary>
	/// The crash reporter's entry points: the breadcrumbs that lead up to a report, the player id
	/// it is filed under, and handled exceptions. Here they go to the log.
	/// </summary>
	public class Crittercism
	{
		private string _telbetoUserId;

		public static void LogHandledException(Exception exception)
		{
			Debug.LogError("Handled exception: " + exception);
		}

		public void LeaveBreadcrumb(string breadcrumb)
		{
			Debug.Log("Breadcrumb: " + breadcrumb);
		}

		public void SetTelbeToUserId(string userId)
		{
			_telbetoUserId = userId;
		}
	}
}
