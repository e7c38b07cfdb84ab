/*
 * Base for scripted actions: subclasses implement Perform, and MarkAsActivated holds wasPerformed
 * true for one second using a coroutine on the parent Environment.
 */
using System;
using System.Collections;
using UnityEngine;
namespace SS
{
	public abstract class Action : Element
	{
		public bool wasPerformed;
		public abstract void Perform();
		private IEnumerator SetWasPerformed()
		{
			this.wasPerformed = true;
			yield return new WaitForSeconds(1f);
			this.wasPerformed = false;
			yield break;
		}
		public void MarkAsActivated()
		{
			base.GetComponentInParent<Environment>().StartCoroutine(this.SetWasPerformed());
		}
	}
}
