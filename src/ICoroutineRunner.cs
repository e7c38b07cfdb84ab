/*
 * Coroutine host contract whose two members match MonoBehaviour's own signatures.
 */
using System.Collections;
using UnityEngine;

public interface ICoroutineRunner
{
    Coroutine StartCoroutine(IEnumerator coroutine);

    void StopAllCoroutines();
}
