/// <summary>
/// Runs its actions one after another and stops at the first successable one that fails; it
/// succeeds when every action has run.
/// </summary>
public class SuccessableActionSequence : ActionSequence
{
    public bool success { get; private set; }

    public SuccessableAction failedAction { get; private set; }

    public override void Start()
    {
        success = false;
        failedAction = null;
        base.Start();
    }

    protected override void NextAction(GameAction prev)
    {
        var successable = prev as SuccessableAction;
        if (successable != null && !successable.success && actionState == ActionState.Started)
        {
            prev.Complete -= NextAction;
            failedAction = successable;
            Finish();
            return;
        }
        base.NextAction(prev);
    }

    protected override void Finish()
    {
        success = failedAction == null;
        base.Finish();
    }

    /// <summary>
    /// The sequence as one successable action, failing with the error of the action that failed.
    /// </summary>
    public SuccessableAction ToSuccessableAction()
    {
        return new SequenceAction(this);
    }

    private class SequenceAction : SuccessableAction
    {
        private readonly SuccessableActionSequence _sequence;

        public SequenceAction(SuccessableActionSequence sequence)
        {
            _sequence = sequence;
            AddChild(sequence);
        }

        public override void Start()
        {
            base.Start();
            _sequence.Complete += OnSequenceComplete;
            _sequence.Start();
        }

        private void OnSequenceComplete(GameAction action)
        {
            _sequence.Complete -= OnSequenceComplete;
            if (actionState != ActionState.Started)
            {
                return;
            }
            if (_sequence.success)
            {
                Success();
            }
            else
            {
                error = _sequence.failedAction != null ? _sequence.failedAction.error : null;
                Fail();
            }
        }
    }
}
