using System;

/// <summary>
/// Finishes on the first frame the server clock reaches the given UTC time, then calls onTime;
/// terminated first, it never calls it.
/// </summary>
public class WaitForServerTimeAction : ActionTrigger {
    public WaitForServerTimeAction(DateTime time, Action onTime)
      : base(() => Env.serverTime.UtcNow >= time) {
        if (onTime != null) {
            OnFinish += action => onTime();
        }
    }
}
