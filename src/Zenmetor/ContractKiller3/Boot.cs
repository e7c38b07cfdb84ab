/*
 * Starts the game from the boot scene: each Awake counts a session, then either plays the intro
 * movie followed by the SKU's intro scene, or skips straight to StartGame. The static flag
 * outlives scene reloads, so the intros play only on the first boot-scene load per run. StartGame
 * creates the persistent EnvComponent only when none exists yet.
 */
using UnityEngine;
using Zenmetor.FPSMemSpy;
using Analytics;
using System;
using System.Diagnostics;

namespace Zenmetor.ContractKiller3
{
    public class Boot : MonoBehaviour
    {
        static bool _introPlayed = false;

        private void Awake()
        {
            Data.IncreaseSessionCount();
            if (_introPlayed)
            {
                StartGame();
            }
            else
            {
                IntroMovie.Play(OnIntroMoviePlayed);
                // Set right after starting the movie, before its callback fires, so a reload
                // during the intro skips it.
                _introPlayed = true;
            }
        }

        private void Start()
        {
        }

        private void OnIntroMoviePlayed()
        {
            Intro.Play(GameProperties.Load().SKU.Runtime.Intro_SceneName, OnIntroPlayed);
        }

        private void OnIntroPlayed()
        {
            StartGame();
        }

       /// <summary>
       /// Calls to this method are removed by the compiler unless the CHEATS symbol is defined.
       /// </summary>
       [Conditional("CHEATS")]
        private static void InitFPSMemSpy()
        {
            if( FPSMemSpy.FPSMemSpy.Instance.active == false)
            {
                // Label for the overlay: the player's room during gameplay, else the current
                // screen name, else the loaded scene name.
                Func<string> customInfo = () => {
                    string level = null;
                    if(GameplayController.Present)
                    {
                        try {
                        level = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.name;
                        } catch{}
                    }
                    else if(ScreensManager.Instance != null )
                    {
                        level = ScreensManager.Instance.GetCurrentScreenName( );                    
                    }
                    
                    if(level == null )
                    {
                            level = Application.loadedLevelName;
                    }
                    
                    return level;
                };
                
                FPSMemSpy.FPSMemSpy.Instance.Start(customInfo);
            }            
        }

        private void StartGame()
        {
            // EnvComponent survives scene loads, so returning to the boot scene finds the existing
            // one instead of creating a second.
            UnityEngine.Object gameComponent = UnityEngine.Object.FindObjectOfType(typeof(EnvComponent));
            if (gameComponent == null)
            {
                EnvComponent.Create();
            }
        }
    }
}
