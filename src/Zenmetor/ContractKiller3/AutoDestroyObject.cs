using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An object spawned for a while (debris, a blast's physics): it removes itself lifeTime
	/// seconds after it appears.
	/// </summary>
	public class AutoDestroyObject : MonoBehaviour
	{
		public float lifeTime = 5f;

		private void Start()
		{
			Destroy(gameObject, lifeTime);
		}
	}
}
