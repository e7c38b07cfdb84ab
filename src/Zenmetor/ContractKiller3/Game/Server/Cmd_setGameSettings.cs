/*
 * Directive that sends the player's game settings to the server: music, sounds, a sensitivity
 * level, notifications and bragging. Construction packs the parameters into a Request and passes
 * it to BuildRequest. A reply is decoded into Response and forwarded to OnResponse, while the
 * default path forwards a Response made locally with result "OK". With no OnResponse attached,
 * both paths do nothing.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_setGameSettings: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "setGameSettings"; } }
		public class Parameters: Cmd.Parameters
		{
			public bool musicEnabled;
			public bool soundsEnabled;
			public int sensivityLevel;
			public bool notificationsEnabled;
			public bool braggingEnabled;
			
		}
		public Cmd_setGameSettings.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string result;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_setGameSettings(Cmd_setGameSettings.Request.Parameters args)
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
	
	
	/// <summary>
	/// The Response is built here, not decoded, so its result is always "OK" on this path.
	/// </summary>
	protected override void HandleDefaultResponse()
	{
		if(OnResponse != null)
			OnResponse(new Response() { result = "OK" });
	}
	
	
	
	
	
}
}
