using System;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// A sound that is fired and forgotten, at the listener or at a point of the world. Dispose it
	/// when it is no longer played.
	/// </summary>
	public interface ISoundEffect : IDisposable
	{
		void Play();
		void Play(Vector3 position);

		/// <summary>
		/// A new instance of this sound that can be stopped and moved, and outlives this effect.
		/// </summary>
		ISoundEffectInstance SpawnInstance();
	}
}
