/*
 * Keeps one shared particle emitter per effect prefab under a singleton object that is created on
 * first use. The first request for a prefab instantiates it as a child of the manager, and later
 * requests get that same emitter back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shared particle emitters: one instance of each effect prefab, which every weapon using that
	/// effect emits through.
	/// </summary>
	public class ParticleEffectManager : MonoBehaviour
	{
		private static ParticleEffectManager _instance;

		private readonly Dictionary<GameObject, ParticleEmitter> _emitters = new Dictionary<GameObject, ParticleEmitter>();

		public static ParticleEffectManager instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("ParticleEffectManager").AddComponent<ParticleEffectManager>();
				return _instance;
			}
		}

		public ParticleEmitter GetParticleEmitter(GameObject prefab)
		{
			ParticleEmitter emitter;
			// A cached emitter whose object was destroyed compares equal to null under Unity's
			// rules. In that case the prefab is instantiated again and the entry is replaced.
			if (_emitters.TryGetValue(prefab, out emitter) && emitter != null)
				return emitter;
			emitter = (Instantiate(prefab) as GameObject).GetComponent<ParticleEmitter>();
			if (emitter != null)
				emitter.transform.parent = transform;
			// A prefab without a ParticleEmitter is stored as null, so every later request for it
			// instantiates it again.
			_emitters[prefab] = emitter;
			return emitter;
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}
