// Stands in for the engine's player: plays the engine's part for the first scene. See README.md.
using System;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        // The player's clock: each frame moves time on by this step, as a device holding 30 frames a second.
        const float Step = 1f / 30f;
        const string FirstScene = "Boot";

        // Runs the first scene frame by frame until the game calls Application.Quit() or the number of frames
        // given on the command line (none: no limit) has run. The log goes to standard output.
        public static int Main(string[] args)
        {
            Type boot = Type.GetType("Zenmetor.ContractKiller3.Boot, Assembly-CSharp");
            if (boot == null)
            {
                Console.Error.WriteLine("Boot is not in the build yet (see the left-out list in README.md).");
                return 1;
            }
            int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;

            // The first scene holds one object, with Boot on it; the other scenes are not written.
            Application.levels.Add(FirstScene);
            Application.sceneLoader = name =>
            {
                if (name == FirstScene) new GameObject(FirstScene).AddComponent(boot);
            };
            Application.LoadLevel(FirstScene);
            Application.LoadPending();

            int frame = 0;
            while (frame < frames && !Application.quitRequested)
            {
                Scene.Frame(Step);
                frame++;
            }

            // The device sends the game to the background, then closes it.
            Scene.Broadcast("OnApplicationPause", true);
            Scene.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Console.Out.WriteLine("Player: " + frame + " frames, " + Time.time.ToString("0.00") + " s" + (Application.quitRequested ? ", quit by the game." : "."));
            return 0;
        }
    }
}
