using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Emits single particles on the particle system of its object: the caller sets up the next
	/// particle in <see cref="particle"/> from the emitter's settings and calls Emit.
	/// </summary>
	public class ParticleEmitter : MonoBehaviour
	{
		public float minSize = 1f;
		public float minLifetime = 1f;
		/// <summary>The length of a particle along its velocity, in world units.</summary>
		public float particleLength;
		public Color color = Color.white;

		public ParticleSystem.Particle particle;

		private ParticleSystem _system;

		private ParticleSystem Particles
		{
			get
			{
				if (_system == null)
				{
					_system = GetComponent<ParticleSystem>();
				}
				return _system;
			}
		}

		public void Emit()
		{
			if (Particles != null)
			{
				Particles.Emit(particle);
			}
		}

		public void Play()
		{
			if (Particles != null)
			{
				Particles.Play();
			}
		}

		public void Stop()
		{
			if (Particles != null)
			{
				Particles.Stop();
			}
		}
	}
}
