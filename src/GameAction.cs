/*
 * A base state machine for actions that moves from Created to Started and then to Finished or
 * Terminated, announcing each step with events. Complete fires on both finish and termination, and
 * sequences and queues wait on it. Release is a hook that runs before the state changes in both
 * Finish and Terminate. Children added with AddChild are paused, resumed, terminated and reset
 * along with their parent.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Crittercism;

public abstract class GameAction
{
    public event Action<GameAction> OnStart;
    public event Action<GameAction> OnFinish;
    public event Action<GameAction> OnTerminate;
    public event Action<GameAction> Complete;

    private ActionState _state = ActionState.Created;

    protected List<GameAction> _childActions = new List<GameAction>();

    public ActionState actionState
    {
        get { return _state; }
        protected set { _state = value; }
    }

    public bool finished
    {
        get { return actionState == ActionState.Finished; }
    }

    public virtual void Start()
    {
        // Any state at or past Started throws; Reset puts the action back to Created so that it
        // can start again.
        if (_state >= ActionState.Started)
        {
            throw new Exception(string.Format("Action '{0}' has been already started: {1}.", GetType().Name, _state));
        }
        _state = ActionState.Started;
        if (OnStart != null)
        {
            OnStart(this);
        }
    }

    public virtual void Restart()
    {
        Reset();
        Start();
    }

    public virtual void Pause()
    {
        foreach (GameAction action in _childActions)
        {
            action.Pause();
        }
    }

    public virtual void Resume()
    {
        foreach (GameAction action in _childActions)
        {
            action.Resume();
        }
    }

    public void TerminateIfRunning()
    {
        if (actionState == ActionState.Started)
        {
            Terminate();
        }
    }

    public virtual void Terminate()
    {
        foreach (GameAction a in _childActions)
        {
            // Children at or below Started, which includes never-started ones, are terminated
            // first, even when this action is already Terminated.
            if (a._state <= ActionState.Started)
            {
                a.Terminate();
            }
        }

        if (actionState == ActionState.Terminated)
        {
            return;
        }

        Release();

        _state = ActionState.Terminated;
        if (OnTerminate != null)
        {
            OnTerminate(this);
        }
        if (Complete != null)
        {
            Complete(this);
        }
    }

    public virtual void Reset()
    {
        // A running action is terminated first, so its OnTerminate and Complete fire before it
        // returns to Created.
        TerminateIfRunning();
        foreach (GameAction a in _childActions)
        {
            a.Reset();
        }
        actionState = ActionState.Created;
    }

    protected virtual void Finish()
    {
        Release();
        _state = ActionState.Finished;
        // Each event call is wrapped separately, so a throwing OnFinish handler is logged and
        // Complete still fires.
        try
        {
            if (OnFinish != null)
            {
                OnFinish(this);
            }
        }
        catch (Exception ex)
        {
            Crittercism.LogHandledException(ex);
        }

        try
        {
            if (Complete != null)
            {
                Complete(this);
            }
        }
        catch (Exception ex)
        {
            Crittercism.LogHandledException(ex);
        }
    }

    protected virtual void Release()
    {
    }

    protected void AddChild(GameAction child)
    {
        _childActions.Add(child);
    }

    protected GameAction()
    {
    }
}
