using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Plays the intro scene: loads it, and once it has been shown calls onPlayed. It lives
    /// through the level load it starts, and goes when it is done.
    /// </summary>
    public class Intro : MonoBehaviour
    {
        private string _sceneName;
        private Action _onPlayed;

        public static void Play(string sceneName, Action onPlayed)
        {
            var intro = new GameObject("Intro").AddComponent<Intro>();
            DontDestroyOnLoad(intro.gameObject);
            intro._sceneName = sceneName;
            intro._onPlayed = onPlayed;
        }

        private IEnumerator Start()
        {
            Application.LoadLevel(_sceneName);
            // The level is loaded at the end of this frame; it is shown for one frame.
            yield return null;
            yield return null;

            Destroy(gameObject);
            if (_onPlayed != null)
            {
                _onPlayed();
            }
        }
    }
}
