/// <summary>
/// Contract for objects that build a GameAction, plus ActionState's four lifecycle values.
/// </summary>
public interface ActionCreator
{
    GameAction CreateAction();
}

public enum ActionState
{
    Created = 1,
    Started = 2,
    Finished = 3,
    Terminated = 4,
}
