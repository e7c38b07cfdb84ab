using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The root of an effect prefab (an explosion): each time it is shown, its particle systems
	/// start over, and OnFinish is raised once the longest of them has run its duration.
	/// </summary>
	public class VisualEffect : MonoBehaviour
	{
		public event Action OnFinish;

		private float _finishTime;
		private bool _playing;

		private void OnEnable()
		{
			float duration = 0f;
			foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Clear();
				particles.Play();
				duration = Mathf.Max(duration, particles.duration);
			}
			_finishTime = Time.time + duration;
			_playing = true;
		}

		private void Update()
		{
			if (_playing && Time.time >= _finishTime)
			{
				_playing = false;
				LangUtils.InvokeEvent(OnFinish);
			}
		}
	}
}
