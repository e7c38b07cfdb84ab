using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Measures the frame rate: FPS is the number of frames of the last measuring period divided
	/// by its real length, renewed at the end of every period.
	/// </summary>
	public class FPSMemChecker : MonoBehaviour
	{
		public float measurePeriod = 0.5f;

		private int _frames;
		private float _periodStart;

		public float FPS { get; private set; }

		private void OnEnable()
		{
			_frames = 0;
			_periodStart = Time.realtimeSinceStartup;
		}

		private void Update()
		{
			_frames++;
			float elapsed = Time.realtimeSinceStartup - _periodStart;
			if (elapsed < measurePeriod)
				return;
			FPS = _frames / elapsed;
			_frames = 0;
			_periodStart = Time.realtimeSinceStartup;
		}
	}
}
