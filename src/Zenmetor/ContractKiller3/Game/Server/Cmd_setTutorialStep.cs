/*
 * Directive that records a TutorialData.Step on the server. The constructor wraps the parameters
 * in a Request for BuildRequest. A decoded server Response, or on the default path a local
 * Response whose result is "OK", is passed to OnResponse only if a listener is attached.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_setTutorialStep: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "setTutorialStep"; } }
		public class Parameters: Cmd.Parameters
		{
			public TutorialData.Step step;
			
		}
		public Cmd_setTutorialStep.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string result;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_setTutorialStep(Cmd_setTutorialStep.Request.Parameters args)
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
