/*
 * Holds one shared WaitForEndOfFrame that coroutines can yield repeatedly.
 */
using UnityEngine;

public static class YieldWaiters
{
    public static YieldInstruction WaitForEndOfFrame = new WaitForEndOfFrame();
}
