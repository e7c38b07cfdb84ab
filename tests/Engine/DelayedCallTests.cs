/*
 * Steps the player loop by hand at 30 frames a second and checks that a frame-count wait and a
 * wait in seconds each run their action on the right frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Engine
{
    // DelayedCall runs the game's delayed actions as coroutines on the player loop.
    public class DelayedCallTests
    {
        static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Scene.Frame(1f / 30f);
        }

        [Fact]
        public void ActionsRunOnceTheirWaitsAreOver()
        {
            var ran = new List<string>();
            DelayedCall.ExecuteAfterFrames(() => ran.Add("frames"), 2);
            DelayedCall.Execute(new YieldInstruction[] { new WaitForSeconds(0.5f), new WaitForEndOfFrame() }, () => ran.Add("seconds"));

            Frames(1);
            Assert.Empty(ran);
            Frames(1);
            Assert.Equal(new[] { "frames" }, ran);
            // 0.5 s is 15 frames of 1/30 s, so after 14 frames the seconds action hasn't run; four
            // more frames cover the wait and the end-of-frame yield.
            Frames(12);
            Assert.Equal(new[] { "frames" }, ran);
            Frames(4);
            Assert.Equal(new[] { "frames", "seconds" }, ran);
        }
    }
}
