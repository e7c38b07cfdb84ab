// Stands in for NGUI (RealTime): see README.md.
using UnityEngine;

/// <summary>
/// Time that goes on while Time.timeScale is zero: the real seconds between this frame and the last.
/// </summary>
public class RealTime : MonoBehaviour
{
    static int mFrame = -1;
    static float mTime;
    static float mDelta;

    public static float deltaTime
    {
        get
        {
            int frame = Time.frameCount;
            if (frame != mFrame)
            {
                float now = Time.realtimeSinceStartup;
                // Measured between two frames that follow each other; the first read after a gap
                // gives no step.
                mDelta = mFrame == frame - 1 ? now - mTime : 0f;
                mFrame = frame;
                mTime = now;
            }
            return mDelta;
        }
    }
}
