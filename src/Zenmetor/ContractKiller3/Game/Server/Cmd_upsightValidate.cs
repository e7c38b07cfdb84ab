/*
 * Directive that sends a Signature record of device and purchase strings as signature_data.
 * GenericDefaultDirective supplies the request building and the default reply.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Holds only strings, and this class checks none of them.
	/// </summary>
	public class Signature
	{
    public string idfv;
    public string device;
    public string gid;
    public string ifa;
    public string mac;
    public string odid;
    public string odin;
    public string nonce;
    public string product;
    public string quantity;
    public string sid;
    public string sig4;
    public string token;
	}

	public class UpsightValidateCmdParams: Cmd.Parameters
	{
		public Signature signature_data;
	}
	public class Cmd_upsightValidate: GenericDefaultDirective<UpsightValidateCmdParams>
	{
		public Cmd_upsightValidate(UpsightValidateCmdParams p) : base(p){}
		public override string command { get { return "upsightValidate"; } }
	}
}
