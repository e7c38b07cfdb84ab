using System.Collections.Generic;

/// <summary>
/// Runs its children all at once and finishes when every one of them has completed, whether it
/// finished or was terminated.
/// </summary>
public class ActionAccord : GameAction
{
    private int _completed;

    /// <summary>
    /// Keeps the caller's list rather than copying it.
    /// </summary>
    public ActionAccord(List<GameAction> actions)
    {
        _childActions = actions;
    }

    public override void Start()
    {
        base.Start();
        _completed = 0;
        if (_childActions.Count == 0)
        {
            Finish();
            return;
        }
        foreach (GameAction action in _childActions)
            action.Complete += OnChildComplete;
        foreach (GameAction action in _childActions.ToArray())
            action.Start();
    }

    /// <summary>
    /// Handlers are removed first so children ending during termination do not finish the accord.
    /// </summary>
    public override void Terminate()
    {
        foreach (GameAction action in _childActions)
            action.Complete -= OnChildComplete;
        base.Terminate();
    }

    private void OnChildComplete(GameAction child)
    {
        child.Complete -= OnChildComplete;
        _completed++;
        if (_completed == _childActions.Count && actionState == ActionState.Started)
            Finish();
    }
}
