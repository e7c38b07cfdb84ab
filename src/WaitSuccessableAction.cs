/// <summary>
/// Lets a plain action stand in a successable sequence: it succeeds when the action finishes and
/// fails when it is terminated.
/// </summary>
public class WaitSuccessableAction : SuccessableAction
{
    private readonly GameAction _action;

    public WaitSuccessableAction(GameAction action)
    {
        _action = action;
        AddChild(action);
    }

    public override void Start()
    {
        base.Start();
        _action.Complete += OnActionComplete;
        _action.Start();
    }

    private void OnActionComplete(GameAction action)
    {
        _action.Complete -= OnActionComplete;
        if (actionState != ActionState.Started)
        {
            return;
        }
        if (_action.finished)
        {
            Success();
        }
        else
        {
            Fail();
        }
    }
}
