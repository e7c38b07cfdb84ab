using System.Collections;
using UnityEngine;
using Zenmetor.ObjectCache;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mark a shot leaves on a surface: shown where it hit, facing out of the surface, and given
	/// back to its cache after lifeTime seconds.
	/// </summary>
	public class HitEffect : CachedObject
	{
		public float lifeTime = 1f;

		public void Activate(Vector3 point, Vector3 normal)
		{
			transform.position = point;
			if (normal != Vector3.zero)
				transform.rotation = Quaternion.LookRotation(normal);
			gameObject.SetActive(true);
			if (_releasing != null)
				StopCoroutine(_releasing);
			_releasing = StartCoroutine(ReleaseLater());
		}

		private Coroutine _releasing;

		private IEnumerator ReleaseLater()
		{
			yield return new WaitForSeconds(lifeTime);
			_releasing = null;
			Release();
		}
	}
}
