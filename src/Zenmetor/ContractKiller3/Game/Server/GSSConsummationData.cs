/*
 * Consumption payload for a store purchase. Create fills the identifier and the store from the
 * Cmd_IAPValidateGSS request parameters. The parameterless constructor leaves both fields at their
 * defaults, so use Create.
 */
using System;
using Cmd_IAPValidateGSSData = Zenmetor.ContractKiller3.Game.Server.Cmd_IAPValidateGSS.Request.Parameters;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class GSSConsummationData
    {
        public Cmd_IAPValidateGSSData.GSSIdentifier identifier;

        public GSSStrore store;

        public static GSSConsummationData Create()
        {
            GSSConsummationData consummationParameters = new GSSConsummationData();
            consummationParameters.identifier = Cmd_IAPValidateGSSData.GSSIdentifier.Create();
            consummationParameters.store = Cmd_IAPValidateGSSData.GetGSSStore();
            return consummationParameters;
        }
    }
}
