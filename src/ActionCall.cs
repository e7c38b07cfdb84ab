/*
 * Calls the given delegate once on start, skipping it when null, and then finishes within the same
 * call.
 */
using System;

public class ActionCall : GameAction {
    private readonly Action _toCall;

    public ActionCall(Action toCall) {
        _toCall = toCall;
    }

    public override void Start() {
        base.Start();
        if (_toCall != null) {
            _toCall();
        }
        Finish();
    }
}
