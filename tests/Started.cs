using System;
using System.IO;
using System.Runtime.CompilerServices;
using Tests.Social;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Tests
{
    // Starts the program as its player does (EnvComponent, then frames) on a new game: an empty scene
    // and a data folder of the tests' own, emptied.
    static class Started
    {
        static readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void UseOwnDataFolder()
        {
            Environment.SetEnvironmentVariable("PLAYER_DATA_DIR", data);
        }

        public static void Program()
        {
            foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
                if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
            if (Directory.Exists(data)) Directory.Delete(data, true);
            Directory.CreateDirectory(data);
            // The last test's Env may still say it has started; the new one says so once it has.
            Env.flags.Reset(EnvFlags.GameStarted);
            EnvComponent.Create();
            Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted), 3000);
        }
    }
}
