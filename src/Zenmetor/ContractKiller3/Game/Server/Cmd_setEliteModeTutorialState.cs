/*
 * Directive that stores the elite-mode tutorial state on the server. The constructor wraps the
 * given parameters in a Request and passes it to BuildRequest. BuildResponse decodes a server
 * reply into Response, and HandleResponse delivers it to OnResponse. HandleDefaultResponse instead
 * gives OnResponse a Response built locally, whose result is "OK". Both handlers skip the call
 * when OnResponse is null, so it must be attached before a reply is handled.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_setEliteModeTutorialState: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "setEliteModeTutorialState"; } }
		public class Parameters: Cmd.Parameters
		{
			public EliteModeTutorialState state;
			
		}
		public Cmd_setEliteModeTutorialState.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string result;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_setEliteModeTutorialState(Cmd_setEliteModeTutorialState.Request.Parameters args)
	{
		var request = new Request();
		request.parameters = args;
		BuildRequest(request);
	}
	
	
	protected override CmdFlow GetFlow()
	{
		
		return CmdFlow.Directive;
		
	}
	
	
	
	
	protected override object BuildResponse(string response)
	{
		return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		
	}
	
	protected override void HandleResponse()
	{
		if(this.OnResponse != null)
			OnResponse((Response)this.response);
		
	}
	
	
	protected override void HandleDefaultResponse()
	{
		if(OnResponse != null)
			OnResponse(new Response() { result = "OK" });
	}
	
	
	
	
	
}
}
