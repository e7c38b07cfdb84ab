namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit lost health; hpPortionLeft is what is left of its maximum, 0 to 1.
    /// </summary>
    public class TookDamage
    {
        public float hpPortionLeft;
    }
}
