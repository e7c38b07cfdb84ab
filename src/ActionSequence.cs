/*
 * Runs child actions one after another, starting each only when the previous one completes, and
 * finishes after the last. It listens to Complete, which fires on both finish and termination, so
 * a terminated child also moves the sequence on. curActionPtr marks the running child, and Pause
 * and Resume reach only that one. The children live in the base _childActions list, so base Reset
 * and Terminate also reach them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class ActionSequence : GameAction {
    public ActionSequence() {
        _childActions = new List<GameAction>();
    }

    public ActionSequence(params GameAction[] actions) {
        _childActions = new List<GameAction>(actions);
    }

    /// <summary>
    /// Keeps the given list itself, not a copy.
    /// </summary>
    public ActionSequence(List<GameAction> actions) {
        _childActions = actions;
    }

    public ActionSequence(GameAction action) {
        _childActions = new List<GameAction>() { action };
    }

    public ActionSequence(GameAction action1, GameAction action2) {
        _childActions = new List<GameAction>() { action1, action2 };
    }

    public ActionSequence(GameAction action1, GameAction action2, GameAction action3) {
        _childActions = new List<GameAction>() { action1, action2, action3 };
    }

    public ActionSequence(GameAction action1,
                          GameAction action2,
                          GameAction action3,
                          GameAction action4) {
        _childActions = new List<GameAction>() { action1, action2, action3, action4 };
    }

    public ReadOnlyCollection<GameAction> childActions {
        get { return _childActions.AsReadOnly(); }
    }

    protected int curActionPtr { get; private set; }

    public virtual void Add(GameAction action) {
        if (actionState >= ActionState.Started) {
            throw new System.Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        _childActions.Add(action);
    }

    public override void Start() {
        base.Start();
        if (_childActions.Count == 0) {
            Finish();
            return;
        }

        curActionPtr = 0;

        // Subscribing before Start lets a child that completes inside its own Start still advance
        // the sequence.
        _childActions[0].Complete += NextAction;
        _childActions[0].Start();
    }

    public override void Terminate() {
        // Unsubscribing first keeps the children terminated by base.Terminate from advancing the
        // sequence.
        for (int i = 0; i < _childActions.Count; i ++) {
            _childActions[i].Complete -= NextAction;
        }
        base.Terminate();
    }

    public override void Pause() {
        _childActions[curActionPtr].Pause();
    }

    public override void Resume() {
        _childActions[curActionPtr].Resume();
    }

    protected virtual void NextAction(GameAction prev) {
        prev.Complete -= NextAction;
        if (actionState == ActionState.Terminated) {
            return;
        }
        curActionPtr++;
        // With three children the pointer goes 0, 1, 2 and then 3, which equals Count and finishes
        // the sequence.
        if (curActionPtr == _childActions.Count) {
            Finish();
        } else {
            _childActions[curActionPtr].Complete += NextAction;
            _childActions[curActionPtr].Start();
        }
    }
}
