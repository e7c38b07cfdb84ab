/// <summary>
/// Plays a menu animation as an action: it finishes when the animation does, and terminating it
/// stops the animation.
/// </summary>
public class PlayUIAnimationAction : GameAction
{
    private readonly Zenmetor.UIAnimation.UIAnimation _animation;

    public PlayUIAnimationAction(Zenmetor.UIAnimation.UIAnimation animation)
    {
        _animation = animation;
    }

    public override void Start()
    {
        base.Start();
        _animation.Play(() =>
        {
            if (actionState == ActionState.Started)
                Finish();
        });
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
            _animation.Stop();
    }
}
