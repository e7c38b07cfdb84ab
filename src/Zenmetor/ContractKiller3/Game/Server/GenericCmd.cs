/*
 * Base classes that spare each command from declaring its own Request wrapper and callback
 * plumbing. GenericCmd reads the abstract command name in its constructor, packs it with the
 * parameters into a GenericCmdRequest and passes that to BuildRequest. Replies are decoded as
 * TResponse and handed to OnResponse. GenericDefaultDirective fixes the reply type to
 * DefaultResponse and uses the Directive flow, answering a default reply with a new
 * DefaultResponse.
 */
using Zenmetor.JSON;
namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// command to be asked to server, send request and wait response.
    /// </summary>
    /// <typeparam name="TRequestParams">request parameters</typeparam>
    /// <typeparam name="TResponse">expected response data type to receive</typeparam>
    public abstract class GenericCmd<TRequestParams, TResponse> : Cmd
        where TRequestParams : Cmd.Parameters
        where TResponse : BaseResponse
    {
        public System.Action<TResponse> OnResponse;
        public abstract string command { get; }

        protected GenericCmd(TRequestParams parameters)
        {
            // The virtual command property is read during base construction, before the subclass
            // constructor body runs, so overrides must return a constant and not depend on fields
            // that constructor sets.
            var request = GenericCmdRequest<TRequestParams>.Create(command, parameters);
            BuildRequest(request);
        }
        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<TResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((TResponse) response);
        }

    }

    [System.Serializable]
    public class GenericCmdRequest<TParams> : CmdRequest
        where TParams : Cmd.Parameters
    {
        public TParams parameters;
        private GenericCmdRequest(string cmdName, TParams parameters)
        {
            this.parameters = parameters;
            _command = cmdName;
        }
        public override string command
        {
            get { return _command; }
        }

        public static GenericCmdRequest<TParams> Create(string cmdName, TParams parameters)
        {
            return new GenericCmdRequest<TParams>(cmdName, parameters);
        }
    }
    public abstract class GenericDefaultDirective<TReqParams> : GenericCmd<TReqParams, DefaultResponse> 
        where TReqParams : Cmd.Parameters
    {
        protected GenericDefaultDirective(TReqParams p) : base(p) { }
        protected override void HandleDefaultResponse()
        {
            if (null != OnResponse) OnResponse(new DefaultResponse());
        }
		
        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }
    }
}
