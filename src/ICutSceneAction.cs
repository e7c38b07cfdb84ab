/// <summary>
/// A cutscene step run by DoAction, with a settable float timeForAction.
/// </summary>
public interface ICutSceneAction
{
    float timeForAction { get; set; }

    void DoAction();
}
