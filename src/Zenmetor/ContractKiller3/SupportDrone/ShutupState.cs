/*
 * Hides the support drone's model on activation; deactivation does nothing, and events use the
 * base handling.
 */
namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class ShutupState : SupportDroneState
    {
        public ShutupState(ISupportDroneControllable me) : base(me) { }
        public override void Activate() { _me.model.Hide(); }
        public override void Deactivate() { }
    }
}
