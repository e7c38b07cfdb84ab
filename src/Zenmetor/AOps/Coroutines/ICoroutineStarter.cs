/*
 * Contract for starting and stopping a coroutine from an IEnumerator.
 */
using System.Collections;

namespace Zenmetor.AOps.Coroutines
{

    public interface ICoroutineStarter
    {
        object StartCoroutine(IEnumerator enumerator);
        void StopCoroutine(IEnumerator enumerator);
    }
}
