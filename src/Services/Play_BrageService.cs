/*
 * Clears the local brag data, then sends a defense brag mail with the given text and PvP type to
 * the server and ignores the reply.
 */
namespace Services
{
	using System;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.Game.Server;
	using UnityEngine;

	public partial class Play
	{
		public void SendDefenseBragMail(string text, Cmd_sendDefenseBragMail.Type pvpType)
		{
			rules.ResetBragData();

			Env.cgs.SendCmd_sendDefenseBragMail(new Cmd_sendDefenseBragMail.Request.Parameters
			{
				text = text,
				type = pvpType
			}, delegate
			{
			});
		}
	}
}
