/*
 * Base for commands with no request data, sending only Cmd.Parameters, which carries the version.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
    public abstract class EmptyReqCmd<TResponse> : GenericCmd<Cmd.Parameters, TResponse> where TResponse : BaseResponse
    {
        protected EmptyReqCmd() : base(new Cmd.Parameters())
        {
        }
    }
}
