using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The root of an effect prefab (an explosion): each time it is shown, its particle systems
	/// start over.
	/// </summary>
	public class VisualEffect : MonoBehaviour
	{
		private void OnEnable()
		{
			foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Clear();
				particles.Play();
			}
		}
	}
}
