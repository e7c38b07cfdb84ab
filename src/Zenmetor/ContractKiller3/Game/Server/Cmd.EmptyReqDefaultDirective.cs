/*
 * Base for Directive commands with no request data; when ForceSuccess runs, HandleDefaultResponse
 * hands OnResponse a fresh DefaultResponse instead of a server reply.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
    public abstract class EmptyReqDefaultDirective : GenericCmd<Cmd.Parameters, DefaultResponse>
    {
        protected EmptyReqDefaultDirective() : base(new Cmd.Parameters())
        {
        }

        override protected void HandleDefaultResponse()
        {
            // With no listener, a forced success produces no callback.
            if (OnResponse != null)
            {
                OnResponse(new DefaultResponse());
            }
        }

        override protected CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }
    }    
}
