/*
 * Base for serialized requests: its constructor copies the subclass's command name into _command,
 * which the JSON codec writes as "command".
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public abstract class CmdRequest
    {
        public int id;

		[UnityEngine.SerializeField]
		[Zenmetor.JSON.JsonProperty("command")]
		protected string _command;

		public CmdRequest(){
			_command = this.command;
		}

		[UnityEngine.SerializeField]
		public abstract string command { get; }
    }
}
