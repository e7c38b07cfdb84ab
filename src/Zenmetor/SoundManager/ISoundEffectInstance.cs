using System;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// One playing sound (music, a loop, an alarm) that is stopped and moved by its owner.
	/// </summary>
	public interface ISoundEffectInstance : IDisposable
	{
		Vector3 position { get; set; }
		void Play();
		void Stop();
	}
}
