/*
 * Sends the "resetEndlessCooldown" command as a directive through GenericCmd; when the default
 * response handler runs, listeners get an empty DefaultResponse, since no server data is decoded
 * there.
 */
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Adds no fields, so the request carries only what Cmd.Parameters defines.
    /// </summary>
    public class ResetEndlessCooldownCmdParams : Cmd.Parameters
    {
    }

    public class Cmd_resetEndlessCooldown : GenericCmd<ResetEndlessCooldownCmdParams, DefaultResponse>
    {
        // constructor ----------------------------------------------------------------------------
        public Cmd_resetEndlessCooldown(ResetEndlessCooldownCmdParams p)
            : base(p)
        {
        }

        // properties -----------------------------------------------------------------------------
        public override string command
        {
            get { return "resetEndlessCooldown"; }
        }

        protected override void HandleDefaultResponse()
        {
            // Skips the callback when no handler is attached.
            if (OnResponse != null)
            {
                OnResponse(new DefaultResponse());
            }
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }
    }
}
