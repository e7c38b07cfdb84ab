using UnityEngine;
using System;

namespace Zenmetor.Platform.Implementation
{
	public class PauseCatcher : MonoBehaviour
	{
        public Action<bool> externalEvent { get; set; }

		void OnApplicationPause(bool pauseStatus)
		{
            // Throws if externalEvent was never assigned; Events assigns it on the catcher that it
            // finds or creates.
            externalEvent.Invoke(pauseStatus);
		}
	}
}
