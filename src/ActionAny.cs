/*
 * Runs a group of actions in parallel and finishes as soon as any one of them finishes. Start
 * subscribes to each child's OnFinish and starts the children in list order. The first child to
 * finish unsubscribes the group from all children, terminates the others still running and
 * finishes the group. A child that ends by termination does not finish the group, since only
 * OnFinish is watched. Pause, Resume and Terminate are forwarded to every child in the list.
 */
using System.Collections.Generic;

public class ActionAny : GameAction {
    protected List<GameAction> actions;

    private int actionsDone;

    public ActionAny() {
        actions = new List<GameAction>();
    }

    public ActionAny(GameAction[] actions) {
        this.actions = new List<GameAction>(actions);
    }

    /// <summary>
    /// Keeps the given list itself rather than a copy, so later Add calls also change the caller's
    /// list.
    /// </summary>
    public ActionAny(List<GameAction> actions) {
        this.actions = actions;
    }

    public ActionAny(GameAction action) {
        this.actions = new List<GameAction>()  { action };
    }

    public ActionAny(GameAction action1, GameAction action2) {
        this.actions = new List<GameAction>() { action1, action2 };
    }

    public ActionAny(GameAction action1, GameAction action2, GameAction action3) {
        this.actions = new List<GameAction>() { action1, action2, action3 };
    }

    public ActionAny(GameAction action1, GameAction action2, GameAction action3, GameAction action4) {
        this.actions = new List<GameAction>() { action1, action2, action3, action4 };
    }

    public void Add(GameAction action) {
        if (actionState >= ActionState.Started) {
            throw new System.Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        actions.Add(action);
    }

    public override void Start() {
        base.Start();

        if (actions.Count == 0) {
            Finish();
        }
        foreach (GameAction action in actions) {
            // A child that finishes inside its own Start makes ActionDone finish the group, so the
            // children after it are never started.
            if (actionState != ActionState.Started) {
                break;
            }
            action.OnFinish += ActionDone;
            action.Start();
        }
    }

    public override void Terminate() {
        foreach (GameAction action in actions) {
            action.Terminate();
        }
        base.Terminate();
    }

    public override void Pause() {
        foreach (GameAction action in actions) {
            action.Pause();
        }
    }

    public override void Resume() {
        foreach (GameAction action in actions) {
            action.Resume();
        }
    }

    private void ActionDone(GameAction action) {
        if (actionState == ActionState.Terminated) {
            return;
        }
        foreach (GameAction act in actions) {
            act.OnFinish -= ActionDone;
            if ((act != action) && (act.actionState == ActionState.Started)) {
                act.Terminate();
            }
        }
        Finish();
    }
}
