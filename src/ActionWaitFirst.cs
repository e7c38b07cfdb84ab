/*
 * Starts its child actions in list order and finishes as soon as any one of them finishes. When
 * the first child finishes, every subscription is removed, the other children still running are
 * terminated, and actionsDone is incremented before the group finishes. Only OnFinish is watched,
 * so a child ending by termination does not end the group. Pause, Resume and Terminate are passed
 * to every child in the list.
 */
using System;
using System.Collections.Generic;

public class ActionWaitFirst : GameAction
{
    protected List<GameAction> actions;

    private int actionsDone;

    public ActionWaitFirst()
    {
        actions = new List<GameAction>();
    }

    public ActionWaitFirst(GameAction[] actions)
    {
        this.actions = new List<GameAction>(actions);
    }

    /// <summary>
    /// Keeps the given list itself, so Add also changes the caller's list.
    /// </summary>
    public ActionWaitFirst(List<GameAction> actions)
    {
        this.actions = actions;
    }

    public ActionWaitFirst(GameAction action)
    {
        this.actions = new List<GameAction>() { action };
    }

    public ActionWaitFirst(GameAction action1, GameAction action2)
    {
        this.actions = new List<GameAction>() { action1, action2 };
    }

    public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3)
    {
        this.actions = new List<GameAction>() { action1, action2, action3 };
    }

    public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
    {
        this.actions = new List<GameAction>() { action1, action2, action3, action4 };
    }

    public void Add(GameAction action)
    {
        if (actionState >= ActionState.Started)
        {
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        actions.Add(action);
    }

    public override void Start()
    {
        base.Start();
        // actionsDone is cleared on each Start so that the loop below can tell whether a child
        // finished during this run.
        actionsDone = 0;
        if (actions.Count == 0)
        {
            Finish();
        }
        foreach (GameAction action in actions)
        {
            // If child A finishes inside its own Start, actionsDone becomes 1, and children B and
            // C are neither started nor terminated.
            if (actionsDone > 0)
            {
                break;
            }
            action.OnFinish += ActionDone;
            action.Start();
        }
    }

    public override void Terminate()
    {
        foreach (GameAction action in actions)
        {
            action.Terminate();
        }
        base.Terminate();
    }

    public override void Pause()
    {
        foreach (GameAction action in actions)
        {
            action.Pause();
        }
    }

    public override void Resume()
    {
        foreach (GameAction action in actions)
        {
            action.Resume();
        }
    }

    private void ActionDone(GameAction action)
    {
        if (actionState == ActionState.Terminated)
        {
            return;
        }
        foreach (GameAction act in actions)
        {
            act.OnFinish -= ActionDone;
            if (act != action && act.actionState == ActionState.Started)
            {
                act.Terminate();
            }
        }
        actionsDone++;
        Finish();
    }
}
