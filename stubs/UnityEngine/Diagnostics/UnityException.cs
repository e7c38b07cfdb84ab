// Stands in for the Unity engine (UnityEngine): see README.md.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
    }
}
