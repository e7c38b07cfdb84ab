using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One page of a PageScreen: shown when its tab is selected, hidden otherwise.
	/// </summary>
	public class ScreenPage : MonoBehaviour
	{
		public virtual string GetPageName()
		{
			return name;
		}

		public virtual void Activate()
		{
			NGUITools.SetActive(gameObject, true);
		}

		public virtual void Deactivate()
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}
