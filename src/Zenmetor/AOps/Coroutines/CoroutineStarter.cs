using System.Collections;
using UnityEngine;

namespace Zenmetor.AOps.Coroutines
{
    /// <summary>
    /// Starts coroutines for code that is not a MonoBehaviour, on one hidden object that lives
    /// through level loads.
    /// </summary>
    public class CoroutineStarter : ICoroutineStarter
    {
        private static CoroutineHost _host;

        public object StartCoroutine(IEnumerator enumerator)
        {
            return Host.StartCoroutine(enumerator);
        }

        public void StopCoroutine(IEnumerator enumerator)
        {
            Host.StopCoroutine(enumerator);
        }

        private static CoroutineHost Host
        {
            get
            {
                if (_host == null)
                {
                    var gameObject = new GameObject("CoroutineStarter");
                    Object.DontDestroyOnLoad(gameObject);
                    _host = gameObject.AddComponent<CoroutineHost>();
                }
                return _host;
            }
        }

        private class CoroutineHost : MonoBehaviour
        {
        }
    }
}
