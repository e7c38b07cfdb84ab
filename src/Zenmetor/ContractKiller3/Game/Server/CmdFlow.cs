/*
 * Exchange pattern of a server command: directive, question, or exchange.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public enum CmdFlow
	{
		Directive,
		Question,
		Exchange
	}
}
