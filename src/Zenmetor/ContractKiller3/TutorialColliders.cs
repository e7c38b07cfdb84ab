using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Turns off the input colliders while a tutorial step leads the player to one control, and
	/// turns back on exactly those it turned off.
	/// </summary>
	public static class TutorialColliders
	{
		/// <summary>
		/// Disables every enabled collider of the active objects; returns the state for Restore.
		/// </summary>
		public static object Disable()
		{
			return Disable(UnityEngine.Object.FindObjectsOfType<Collider>());
		}

		/// <summary>
		/// Disables the enabled colliders under the root only; returns the state for Restore.
		/// </summary>
		public static object Disable(GameObject root)
		{
			return Disable(root.GetComponentsInChildren<Collider>());
		}

		/// <summary>
		/// Enables the colliders that Disable turned off; those destroyed since are skipped, and a
		/// state never taken (null) restores nothing.
		/// </summary>
		public static void Restore(object state)
		{
			var disabled = state as List<Collider>;
			if (disabled == null)
				return;

			foreach (var collider in disabled)
			{
				if (collider != null)
					collider.enabled = true;
			}
		}

		private static object Disable(Collider[] colliders)
		{
			var disabled = new List<Collider>();
			foreach (var collider in colliders)
			{
				if (collider.enabled)
				{
					collider.enabled = false;
					disabled.Add(collider);
				}
			}
			return disabled;
		}
	}
}
