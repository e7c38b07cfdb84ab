using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Tests.Social;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Tests
{
    // Starts the program as its player does (EnvComponent, then frames) on a new game, in a data
    // folder of the tests' own, emptied; a test class that starts it stops it when done (Dispose), so
    // that the game does not run on in other tests' frames. What lives through level loads stays, as
    // in one run of the player.
    static class Started
    {
        static readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void UseOwnDataFolder()
        {
            Environment.SetEnvironmentVariable("PLAYER_DATA_DIR", data);
        }

        // With newGame false, the data that the last start saved is kept, as when the player starts again.
        public static void Program(bool newGame = true)
        {
            Stop();
            if (newGame && Directory.Exists(data)) Directory.Delete(data, true);
            // A new game's player prefs are read anew from its emptied folder, as a new install's are.
            if (newGame) typeof(PlayerPrefs).GetField("_store", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Directory.CreateDirectory(data);
            EnvComponent.Create();
            Frames.RunUntil(() => false, 1);
            Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted), 3000);
        }

        public static void Stop()
        {
            Gameplay.MissionEndTests.ScenesLeft();
            // The stopped program's contextual tutorials end their steps' sequences, which run on a coroutine
            // host that outlives it, as its HUD's end ends them.
            Env.contextualTutorial?.OnTutorialHUDDestroyed();
            // The net flow's operations and the flush that the stopped program waits on (to load a mission's level) end with it.
            Env.netflow?.Restart();
            foreach (EnvComponent env in Resources.FindObjectsOfTypeAll<EnvComponent>())
                UnityEngine.Object.DestroyImmediate(env.gameObject);
            // The modal dialogs it left up (a fight's result) go with it: they live through level loads,
            // and another test's wait for its own dialog would find them.
            foreach (Singleton singleton in Resources.FindObjectsOfTypeAll<Singleton>())
                UnityEngine.Object.DestroyImmediate(singleton.gameObject);
            // A loading screen that the stopped program left up would load its level in another test's frames;
            // it goes at once, as no frame of this program ends to destroy it.
            foreach (LoadingScreen loading in Resources.FindObjectsOfTypeAll<LoadingScreen>())
                UnityEngine.Object.DestroyImmediate(loading.gameObject);
            LoadingScreen.HideImmediately();
            Application.LoadPending();
            Scene.Unload();
            Time.timeScale = 1; // as a new run's: a fight that ended froze the game's clock
            PVECampaignScreen.LastTimeSidePanelWasShown = false; // as a new run's: the campaign map opens without a side panel
            // and on the current chapter, with no mission remembered as selected in another test's run
            typeof(PVECampaignScreen).GetField("_lastSelectedMissionId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ((System.Collections.IDictionary)typeof(PVECampaignScreen).GetField("_lastSelectedMissionInChapter", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }
    }
}
