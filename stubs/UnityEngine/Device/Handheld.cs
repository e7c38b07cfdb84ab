// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public sealed class Handheld
    {
        // Plays nothing: the movie is over at once.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return false;
        }
    }
}
