/// <summary>
/// Runs an action up to the given number of attempts, restarting it after each failure; it
/// succeeds with the first attempt that does, and fails with the last attempt's error.
/// </summary>
public class RetrySuccessableAction<T> : SuccessableAction where T : SuccessableAction
{
    private readonly int _attempts;
    private int _attemptsLeft;

    public T retryAction { get; private set; }

    public RetrySuccessableAction(int attempts, T action)
    {
        _attempts = attempts;
        retryAction = action;
        AddChild(action);
    }

    public override void Start()
    {
        base.Start();
        _attemptsLeft = _attempts;
        Attempt();
    }

    private void Attempt()
    {
        _attemptsLeft--;
        if (retryAction.actionState != ActionState.Created)
        {
            retryAction.Reset();
        }
        retryAction.Complete += OnAttemptComplete;
        retryAction.Start();
    }

    private void OnAttemptComplete(GameAction action)
    {
        retryAction.Complete -= OnAttemptComplete;
        if (actionState != ActionState.Started)
        {
            return;
        }
        if (retryAction.success)
        {
            Success();
        }
        else if (_attemptsLeft > 0)
        {
            Attempt();
        }
        else
        {
            error = retryAction.error;
            Fail();
        }
    }
}
