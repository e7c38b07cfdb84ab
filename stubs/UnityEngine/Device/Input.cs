// Stands in for the Unity engine (UnityEngine): see README.md.
using System;

namespace UnityEngine
{
    // No mouse or touches. A key is pressed only by a test's own call (Press): held down through the
    // next frame and released on the one after, as the engine reports a press and its release.
    public sealed class Input
    {
        static KeyCode pressed;
        static int pressedFrame;

        internal static void Press(KeyCode key)
        {
            pressed = key;
            pressedFrame = Time.frameCount + 1;
        }

        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetKey(KeyCode key) { return key == pressed && Time.frameCount == pressedFrame; }
        public static bool GetKeyDown(KeyCode key) { return GetKey(key); }
        public static bool GetKeyUp(KeyCode key) { return key == pressed && Time.frameCount == pressedFrame + 1; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
    }
}
