/*
 * Contract for starting a coroutine from an IEnumerator; it offers no stop method.
 */
using System.Collections;

namespace Zenmetor.AsyncOperations.Coroutines
{
    public interface ICoroutineStarter
    {
        object StartCoroutine(IEnumerator enumerator);
    }
}
