/*
 * Records Time.frameCount at Start and finishes on the first update that sees a different frame
 * number.
 */
using UnityEngine;

public class ActionWait1Frame : ActionCallUpdate {
    private int _startFrame;

    public ActionWait1Frame() : base(null) {
        SetActionToCall(OnUpdate);
    }

    public override void Start() {
        _startFrame = Time.frameCount;
        base.Start();
    }

    private void OnUpdate() {
        if (_startFrame != Time.frameCount) {
            Finish();
        }
    }
}
