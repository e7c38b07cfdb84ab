/*
 * Sends "buyWeaponUpgrade" in the Exchange flow. Besides the usual item, currency, amount and
 * conversion fields, its Parameters name the upgradable item and the upgrade to apply. The reply
 * is decoded into a Response carrying serverTime, and because HandleDefaultResponse is not
 * overridden, OnResponse is only called with that decoded reply.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyWeaponUpgrade : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyWeaponUpgrade(Request.Parameters args)
		{
			var request = new Request();
			request.parameters = args;
			BuildRequest(request);
		}
		
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}

		protected override object BuildResponse(string response)
		{
			return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null) OnResponse((Response)response); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "buyWeaponUpgrade"; } }

			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// Sent alongside itemId and upgradeId as separate fields; this class does not
				/// cross-check the three ids.
				/// </summary>
				public string upgradableItemId;
				public string upgradeId;
				public string itemId;
				public string currencyType;
				public long currencyAmount;
				public bool withConversion;
			}
		}
		public class Response : BaseResponse
		{
			public DateTime serverTime;
		}
	}
}
