using System;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The movie shown when the game starts; a tap skips it.
    /// </summary>
    public static class IntroMovie
    {
        private const string MOVIE_FILE = "intro.mp4";

        public static void Play(Action onPlayed)
        {
            MoviePlayer.MoviePlayer.PlayMovie(MOVIE_FILE, true, onPlayed);
        }
    }
}
