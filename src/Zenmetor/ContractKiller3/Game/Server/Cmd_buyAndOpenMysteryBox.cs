/*
 * Sends "buyAndOpenMysteryBox" in the Exchange flow, with the item id, currency type, long amount
 * and conversion flag that the caller supplies. The JSON reply is decoded with this namespace as
 * prefix into a Response, and HandleResponse forwards it to OnResponse only when a callback is
 * attached.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyAndOpenMysteryBox : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyAndOpenMysteryBox(Request.Parameters args)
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

			public override string command { get { return "buyAndOpenMysteryBox"; } }

			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				public string currencyType;
				public long currencyAmount;
				public bool withConversion;
			}
		}
		public class Response : BaseResponse
		{
			/// <summary>
			/// Strings read from the reply's droppedItems field; nothing here checks for null or an
			/// empty list.
			/// </summary>
			public List<string> droppedItems;
		}
	}
}
