// Stands in for the Unity engine (UnityEngine): see README.md.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // The engine's coroutine scheduler: each coroutine runs to its first yield when started, then resumes at
    // the point of the frame that its yielded value names.
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == owner && which(c)) Finish(c);
        }

        // Yield null (or any other value) and WaitForSeconds resume after Update, in a later frame.
        internal static bool DueAfterUpdate(Coroutine c)
        {
            if (c.waitFrame >= Time.frameCount) return false;
            if (c.waitFor is WaitForSeconds) return Time.time >= c.waitUntil;
            if (c.waitFor is WWW www) return www.isDone;
            return !(c.waitFor is YieldInstruction);
        }

        internal static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && due(c)) Step(c);
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other && other.done) continue;
                c.waitFor = yielded;
                c.waitFrame = Time.frameCount;
                if (yielded is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        // Ends the coroutine; those that wait for it go on at once.
        static void Finish(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            running.Remove(c);
            foreach (Coroutine waiter in running.ToArray())
                if (waiter.waitFor == c && !waiter.done) Step(waiter);
        }
    }
}
