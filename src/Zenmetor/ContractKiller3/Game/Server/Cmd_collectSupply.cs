/*
 * Sends the parameterless "collectSupply" command and delivers the decoded reply, with vault and
 * supply values and two timestamps, to OnResponse. The constructor wraps the given Parameters in a
 * Request for BuildRequest. BuildResponse decodes the reply text, and HandleResponse casts it back
 * to Response.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_collectSupply : Cmd
	{
		public Action<Cmd_collectSupply.Response> OnResponse;
		public Cmd_collectSupply(Cmd_collectSupply.Request.Parameters args)
		{
			Cmd_collectSupply.Request request_tmp = new Cmd_collectSupply.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_collectSupply.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				// The cast throws InvalidCastException if response holds anything other than this
				// Response type.
				this.OnResponse((Cmd_collectSupply.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "collectSupply";
				}
			}
			public Cmd_collectSupply.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
			}
		}

		public class Response : BaseResponse
		{
			public long vaultResultValue;
			public double supplyResultValue;
			public DateTime lastTimeOfCollectSupply;
			public DateTime serverTime;
		}
	}
}
