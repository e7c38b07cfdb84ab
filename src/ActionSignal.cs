/// <summary>
/// Finishes when FireSignal is called while started; a signal fired earlier is remembered, so the
/// next Start finishes at once.
/// </summary>
public class ActionSignal : GameAction {
    private bool _finishOnStart;

    public override void Start() {
        base.Start();
        if (_finishOnStart) {
            Finish();
        }
    }

    public void FireSignal() {
        if (actionState == ActionState.Started) {
            Finish();
        } else {
            _finishOnStart = true;
        }
    }
}
