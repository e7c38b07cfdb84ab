/*
 * Sends the parameterless "checkPartnerCurrency" Question command and decodes a reply holding
 * serverTime, which HandleResponse forwards to OnResponse. The class also implements
 * IUniqueCommand through two settable properties. It overrides GetStatusMessage to return a
 * localized string looked up by the "LID_ACCESSING_GAME_SERVER" id.
 */
using System;
using Services;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_checkPartnerCurrency : Cmd, IUniqueCommand
	{
		public Action<Response> OnResponse;

		public Cmd_checkPartnerCurrency(Request.Parameters args)
		{
			var request = new Request();
			request.parameters = args;
			BuildRequest(request);
		}
		
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}

		public override string GetStatusMessage()
		{
			// The first argument is the context text given to the lookup, and the second is the
			// string id.
			return Zenmetor.Localization.Strings.GetParticularString("Message when game request an actual time on server and check currency from partners (often on app resume)", 
				"LID_ACCESSING_GAME_SERVER");
		}

		protected override object BuildResponse(string response)
		{
			return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null) OnResponse((Response)response); 
		}

    // IUniqueCommand implementation
	public object UniquenessDomain {get;set;}
	public bool IsTimeCritical {get;set;}	

		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "checkPartnerCurrency"; } }

			public class Parameters : Cmd.Parameters
			{
			}
		}
		public class Response : BaseResponse
		{
		    public DateTime serverTime;
		}
	}
}
