using System;
using System.Reflection;
using UnityEngine;

namespace Tests.Social
{
    // Runs the engine stand-in's frames, as its player does, until a condition holds or the frames run out.
    static class Frames
    {
        static readonly MethodInfo frame = typeof(GameObject).Assembly.GetType("UnityEngine.Scene")
            .GetMethod("Frame", BindingFlags.NonPublic | BindingFlags.Static);

        public static void RunUntil(Func<bool> done, int maxFrames = 300)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                frame.Invoke(null, new object[] { 1f / 30f });
        }
    }
}
