/// <summary>
/// Repeats actions made by the ActionCreator. Each child is created fresh and started, and when it
/// finishes the loop waits one frame with ActionWait1Frame before creating the next. Start passes
/// null to Handle_Finish so the first child starts without that wait. The loop finishes only when a
/// child is terminated. Release terminates the current child or wait action if it has been started.
/// </summary>
public class ActionLoop : GameAction {
    private GameAction _childAction;
    private ActionCreator _actionCreator;

    public ActionLoop(ActionCreator actionCreator) {
        _actionCreator = actionCreator;
    }

    public override void Start() {
        base.Start();

        Handle_Finish(null);
    }

    private void Handle_Terminate(GameAction cmd) {
        Finish();
    }

    private void StartAction() {
        _childAction = _actionCreator.CreateAction();
        _childAction.OnTerminate += Handle_Terminate;
        _childAction.OnFinish += Handle_Finish;
        _childAction.Start();
    }

    private void Handle_Finish(GameAction cmd) {
        if (cmd == null) {
            StartAction();
        } else {
            var wait = new ActionWait1Frame();
            wait.OnFinish += delegate(GameAction obj) { StartAction(); };
            _childAction = wait;
            wait.Start();
        }
    }

    protected override void Release() {
        if ((_childAction != null) && (_childAction.actionState >= ActionState.Started)) {
            _childAction.OnTerminate -= Handle_Terminate;
            _childAction.OnFinish -= Handle_Finish;
            _childAction.Terminate();
        }
        base.Release();
    }
}
