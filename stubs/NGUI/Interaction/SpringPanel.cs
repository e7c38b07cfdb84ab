// Stands in for NGUI (SpringPanel): see README.md.
using UnityEngine;

/// <summary>
/// Pulls a scrolled panel to a target position frame by frame, as a spring (in real time, so also
/// while the game is paused), keeping its clip region in place; calls onFinished on arrival and
/// switches itself off.
/// </summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    protected virtual void Update()
    {
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
        bool arrived = (after - target).sqrMagnitude < 0.01f;
        if (arrived) after = target;
        t.localPosition = after;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector3 moved = after - before;
            panel.clipOffset = new Vector2(panel.clipOffset.x - moved.x, panel.clipOffset.y - moved.y);
        }
        UIScrollView scrollView = GetComponent<UIScrollView>();
        if (scrollView != null) scrollView.UpdateScrollbars(false);

        if (!arrived) return;
        enabled = false;
        OnFinished finished = onFinished;
        onFinished = null;
        if (finished != null) finished();
    }

    /// <summary>Starts (or redirects) the spring on go toward pos, in go's parent's space.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = NGUITools.AddMissingComponent<SpringPanel>(go);
        spring.target = pos;
        spring.strength = strength;
        spring.onFinished = null;
        spring.enabled = true;
        return spring;
    }
}
