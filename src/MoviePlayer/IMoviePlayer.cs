/*
 * Contract for playing a movie file, optionally skippable, with separate update, render, finish
 * and completion calls.
 */
namespace MoviePlayer {
    public interface IMoviePlayer {
        void StartMovie(string filename, bool canSkip);
        void UpdateMovie();
        void RenderMovie();
        void FinishMovie();
        bool IsComplete();
    }
}
