/*
 * Exposes static events for app suspension and memory warnings. The static constructor finds a
 * PauseCatcher in the scene, or creates one on a GameObject that survives scene loads, and routes
 * its pause callbacks into onApplicationSuspend.
 */
using System;
using UnityEngine;
using Zenmetor.Platform.Implementation;

namespace Zenmetor.Platform
{
    public static class Events
    {
		static Events()
		{
			// Let's hook the event in case the user doesn't use our new events
			PauseCatcher catcher = UnityEngine.Object.FindObjectOfType(typeof(PauseCatcher)) as PauseCatcher;
			if (catcher == null) {
				GameObject go = new GameObject("PauseCatcherObject");
				PauseCatcher pc = go.AddComponent<PauseCatcher>();
                // The lambda reads the static event each time it runs, so handlers added after
                // this constructor still receive pause changes.
                pc.externalEvent = pauseStatus => onApplicationSuspend(pauseStatus);
				UnityEngine.Object.DontDestroyOnLoad(go);
			} else {
				catcher.externalEvent = pauseStatus => onApplicationSuspend(pauseStatus);
			}
		}

        public static event Action<bool> onApplicationSuspend = delegate {};

        public static event Action onReceivedMemoryWarning = delegate {};
    }
}
