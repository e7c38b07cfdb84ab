/*
 * Plays a full-screen movie through a temporary GameObject and runs a callback when playback ends.
 * PlayMovie creates the object and stores the filename, skip flag and callback on the new
 * component. Awake picks the Android player, and Start runs a coroutine that waits a set number of
 * frames before starting the movie. Once started, Update polls the player every frame and finishes
 * when it reports completion, destroying the object and then invoking the callback.
 */
using System.Collections;
using UnityEngine;

namespace MoviePlayer
{
	public class MoviePlayer : MonoBehaviour
	{
		private const string GAME_OBJECT_NAME = "MoviePlayer";
		private const int MOVIE_DELAY_FRAMES_COUNT = 0;

		private string _filename;
		private bool _canSkip;
		private System.Action _onPlayedDelegate;

		private IMoviePlayer _player;
		private bool _movieStarted;

		public static void PlayMovie( string filename, bool canSkip, System.Action onPlayedDelegate )
		{
			// Awake runs inside AddComponent, but Start runs later, so the three fields assigned
			// below are already set when the coroutine reads them.
			MoviePlayer player = new GameObject( GAME_OBJECT_NAME ).AddComponent< MoviePlayer >();
			player._filename = filename;
			player._canSkip = canSkip;
			player._onPlayedDelegate = onPlayedDelegate;
		}

		private void Awake()
		{
			_player = new MoviePlayerAndroid();
		}

		private void Start()
		{
			StartCoroutine( PlayerStartDelayed() );
		}

		private void Update()
		{
			if ( _movieStarted )
			{
				_player.UpdateMovie();
				if ( _player.IsComplete() )
				{
					PlayerFinish();
				}
			}
		}

		private IEnumerator PlayerStartDelayed()
		{
			// With the count at 0 the loop body never runs, and the movie starts in the
			// coroutine's first step during Start.
			for ( int i = 0; i < MOVIE_DELAY_FRAMES_COUNT; ++i )
			{
				yield return YieldWaiters.WaitForEndOfFrame;
			}

			_player.StartMovie( _filename, _canSkip );
			_movieStarted = true;
		}

		private void PlayerFinish()
		{
			_player.FinishMovie();

			// Destroy is deferred to the end of the frame, so this component still exists when the
			// callback below runs.
			Destroy( gameObject );

			if ( _onPlayedDelegate != null )
			{
				_onPlayedDelegate();
			}
		}
	}

	public class MoviePlayerAndroid : IMoviePlayer
	{
		public void StartMovie( string filename, bool canSkip )
		{
			// canSkip selects CancelOnInput, so input stops playback; otherwise controls are
			// Hidden.
			Handheld.PlayFullScreenMovie( filename, Color.black, canSkip ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill );
		}

		public void UpdateMovie()
		{
		}

		public void RenderMovie()
		{
		}

		public void FinishMovie()
		{
		}

		public bool IsComplete()
		{
			// Reports completion unconditionally, so MoviePlayer finishes on the first Update
			// after StartMovie.
			return true;
		}
	}
}
