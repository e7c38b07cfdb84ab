/// <summary>
/// Starts the wrapped action as a child, so base Pause, Resume and Terminate reach it, and finishes
/// when it finishes.
/// </summary>
class ActionWrap : GameAction {
    private GameAction wrappedAction;

    public ActionWrap(GameAction wrappedAction) {
        this.wrappedAction = wrappedAction;
    }

    public override void Start() {
        AddChild(wrappedAction);
        wrappedAction.OnFinish += e => Finish();
        wrappedAction.Start();
    }
}
