// Stands in for the Unity engine (UnityEngine): see README.md.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute
    {
    }
}
