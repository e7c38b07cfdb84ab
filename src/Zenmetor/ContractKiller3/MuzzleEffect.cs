using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The flash at a weapon's muzzle: placed at the muzzle, turned along the shot and scaled, its
	/// particle systems play once per shot.
	/// </summary>
	public class MuzzleEffect : MonoBehaviour
	{
		public void Play(Vector3 position, Vector3 direction, float scale = 1f)
		{
			transform.position = position;
			if (direction != Vector3.zero)
				transform.rotation = Quaternion.LookRotation(direction);
			transform.localScale = Vector3.one * scale;
			gameObject.SetActive(true);
			foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Clear();
				particles.Play();
			}
		}

		public void SetLayer(int layer)
		{
			foreach (var child in GetComponentsInChildren<Transform>(true))
				child.gameObject.layer = layer;
		}
	}
}
