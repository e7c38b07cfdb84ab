// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        // The running enumerators: the started one at the bottom, a yielded IEnumerator above the one that yielded it.
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;

        internal Coroutine() { }
    }
}
