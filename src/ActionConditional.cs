/*
 * Evaluates the predicate once when started, runs the chosen action as a child and finishes when
 * that child finishes.
 */
using System;

class ActionConditional : GameAction {
    private Func<bool> predicate;

    private GameAction trueAction;
    private GameAction falseAction;

    public ActionConditional(Func<bool> predicate, GameAction trueAction, GameAction falseAction) {
        this.predicate = predicate;
        this.trueAction = trueAction;
        this.falseAction = falseAction;
    }

    public ActionConditional(Func<bool> predicate, GameAction trueAction) {
        this.predicate = predicate;
        this.trueAction = trueAction;
    }

    public override void Start() {
        base.Start();

        var runAction = predicate() ? trueAction : falseAction;

        // With the two-argument constructor falseAction stays null, so a false predicate finishes
        // the action at once.
        if (runAction != null) {
            runAction.OnFinish += (e) => Finish();

            AddChild(runAction);
            runAction.Start();
        } else {
            Finish();
        }
    }
}
