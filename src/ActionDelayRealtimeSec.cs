/*
 * Finishes on the first update where real time since Start reaches the delay. With time 2 and a
 * start at 10.0, the first update at 12.0 or later finishes it.
 */
using UnityEngine;

public class ActionDelayRealtimeSec : ActionCallUpdate {
    protected float startTime;
    protected float time;

    public ActionDelayRealtimeSec(float timeSec) : base(null) {
        time = timeSec;
        SetActionToCall(OnUpdate);
    }

    public override void Start() {
        startTime = Time.realtimeSinceStartup;
        base.Start();
    }

    protected virtual void OnUpdate() {
        var curTime = Time.realtimeSinceStartup;
        if (curTime - startTime >= time) {
            Finish();
        }
    }
}
