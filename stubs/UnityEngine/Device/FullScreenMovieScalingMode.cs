// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3,
    }
}
