/*
 * A pushed server message: id, sender info, send time, subject and body text, held in
 * auto-properties rather than fields.
 */
using System;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ServerPushPacket
    {
        public string id { get; set; }
        public PlayerInfo fromPlayerInfo { get; set; }
        public DateTime sendTime { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
    }
}
