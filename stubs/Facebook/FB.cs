// Stands in for the Facebook SDK for Unity (FB and its loaders): see README.md.
using Facebook;
using UnityEngine;

public sealed class FB
{
    /// <summary>A loader for an implementation compiled into the game.</summary>
    public abstract class CompiledFacebookLoader : MonoBehaviour
    {
        protected abstract IFacebook fb { get; }
    }

    /// <summary>A loader for an implementation fetched by class name; here none is fetched.</summary>
    public abstract class RemoteFacebookLoader : MonoBehaviour
    {
        protected abstract string className { get; }
    }
}
