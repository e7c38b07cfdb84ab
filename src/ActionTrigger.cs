/*
 * Checks the predicate on every coroutine step after Start and finishes the first time it returns
 * true.
 */
using System;

public class ActionTrigger : ActionCallUpdate {
    private readonly Func<bool> predicate;

    public ActionTrigger(Func<bool> predicate)
      : base(null) {
        this.predicate = predicate;
        SetActionToCall(Check);
    }

    private void Check() {
        if (predicate()) {
            Finish();
        }
    }
}
