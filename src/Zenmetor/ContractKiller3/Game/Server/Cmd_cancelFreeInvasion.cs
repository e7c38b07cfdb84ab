/*
 * Directive with an empty request that names the server command "cancelFreeInvasion";
 * EmptyReqDefaultDirective supplies the request and reply handling.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_cancelFreeInvasion: EmptyReqDefaultDirective
	{
		public override string command { get { return "cancelFreeInvasion"; } }
	}
}
