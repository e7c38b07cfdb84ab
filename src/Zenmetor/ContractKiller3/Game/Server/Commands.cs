using System;
using Zenmetor.JSON;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3.Game.Server
{
    #region cmd clan buy item

    public class Cmd_buyClanItem : Cmd
    {
        public class Request : CmdRequest
        {
            new public class Parameters : Cmd.Parameters
            {
                public string itemId;
                public string currencyType;
                public long currencyAmount;
                public bool withConversion;
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "buyClanItem"; }
            }
        }

        public class Response : BaseResponse
        {
            public enum Status
            {
                SUCCESS = 0,
                NOT_IN_CLAN = 1,
                CANT_ADD_ITEM = 2,
            }

            public Status status;
        }


        public Action<Response> OnResponse;

        public Cmd_buyClanItem(Cmd_buyClanItem.Request.Parameters args)
        {
            var request = new Cmd_buyClanItem.Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((Response) response);
        }
    }

    #endregion

    #region cmd change sheduling war slots

    public class Cmd_changeSchedulingWarSlots : Cmd
    {
        /// <summary>
        /// Never change numbers, they are stored on server
        /// </summary>
        public enum Status
        {
            SUCCESS = 0,
            ALREADY_CHANGED = 1,
            NOT_IN_CLAN = 2,
            INVALID_ACCESS_LEVEL = 3,
            YOU_SELECT_TOO_MANY_WAR_SLOTS = 4,
        }

        public class Request : CmdRequest
        {
            new public class Parameters : Cmd.Parameters
            {
                public List<int> schedulingWarSlots;
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "changeSchedulingWarSlots"; }
            }
        }

        public class Response : BaseResponse
        {
            public Status status;
            public DateTime lastChangeTime;
            public List<int> schedulingWarSlots;
        }


        public Action<Response> OnResponse;

        public Cmd_changeSchedulingWarSlots(Cmd_changeSchedulingWarSlots.Request.Parameters args)
        {
            var request = new Cmd_changeSchedulingWarSlots.Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((Response) response);
        }
    }

    #endregion

    #region cmd change war slots

    public class Cmd_changeWarSlots : Cmd
    {
        /// <summary>
        /// Never change numbers, they are stored on server
        /// </summary>
        public enum Status
        {
            SUCCESS = 0,
            ALREADY_CHANGED = 1,
            NOT_IN_CLAN = 2,
            INVALID_ACCESS_LEVEL = 3,
            YOU_SELECT_TOO_MANY_WAR_SLOTS = 4,
            CHANGE_UNCHANGABLE = 5,
        }

        public class Request : CmdRequest
        {
            new public class Parameters : Cmd.Parameters
            {
                public List<int> warSlots;
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "changeWarSlots"; }
            }
        }

        public class Response : BaseResponse
        {
            public Status status;
            public DateTime lastChangeTime;
            public List<int> warSlots;
        }


        public Action<Response> OnResponse;

        public Cmd_changeWarSlots(Cmd_changeWarSlots.Request.Parameters args)
        {
            var request = new Cmd_changeWarSlots.Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((Response) response);
        }
    }

    #endregion

    #region cmd cheat add trophies

    public class Cmd_cheatAddTrophies : Cmd
    {
        public class Request : CmdRequest
        {
            new public class Parameters : Cmd.Parameters
            {
                public int trophies;
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "cheatAddTrophies"; }
            }
        }
		
        public class Response : BaseResponse
        {
            public string result;
        }
		
        public Action<Response> OnResponse;
		
        public Cmd_cheatAddTrophies(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }
		
        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        // cheat-action -> need sync to avoid conflict on server
        protected override bool IsPlayStateSynchronizationRequired()
        {
            return true;
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse)	OnResponse((Response) response);
        }
		
        protected override void HandleDefaultResponse()
        {
            if (null != OnResponse) OnResponse(new Response { result = "OK" });
        }
    }

    #endregion

    #region cmd cheat force future

    public class Cmd_cheatForceFuture : EmptyReqDefaultDirective
    {
        public override string command
        {
            get { return "cheatForceFuture"; }
        }
    }

    #endregion

    #region cmd equip clan base map

    public class Cmd_equipClanBaseMap : Cmd
    {
        public class Request : CmdRequest
        {
            new public class Parameters : Cmd.Parameters
            {
                public string itemId;
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "equipClanBaseMap"; }
            }
        }

        public class Response : BaseResponse
        {
            public ClanWarRules.ErrorCode error;

            public Dictionary<string, string> mapDefendersSetups;
        }

        public Action<Response> OnResponse;

        public Cmd_equipClanBaseMap(Cmd_equipClanBaseMap.Request.Parameters args)
        {
            var request = new Cmd_equipClanBaseMap.Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((Response) response);
        }
    }

    #endregion

    #region cmd finish fight

    public class FinishFightCmdParams : Cmd.Parameters
    {
        public MissionResult result;
        public DateTime clanWarEnd;
    }

    public class FinishFightCmdResponse : BaseResponse
    {
        public ClanWarRules.ErrorCode errorCode;
        public RewardData reward;
    }

    /// <summary>
    /// Finish clan war fight!
    /// </summary>
    public class Cmd_finishFight : GenericCmd<FinishFightCmdParams, FinishFightCmdResponse>
    {
        public Cmd_finishFight(FinishFightCmdParams p) : base(p)
        {
        }

        public override string command
        {
            get { return "finishFight"; }
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }
    }

    #endregion

    #region cmd force clan war

    public class ForceClanWarCmdResponse : BaseResponse
    {
        public ClanWarState warState;
        public CellDataMatrixModel warCellData;
        public Dictionary<string, ClanWarsFightsLog> warFightsLog;
        public ClanWarEnemyStats warStats;
        public DateTime serverTime;
    }

    /// <summary>
    /// Force to start new clan war (cheat)!
    /// </summary>
    public class Cmd_forceClanWar : EmptyReqCmd<ForceClanWarCmdResponse>
    {
        public override string command
        {
            get { return "forceClanWar"; }
        }


        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }
    }

    #endregion

    #region cmd force stop clan war

    public class ForceStopClanWarCmdResponse : BaseResponse
    {
        public ClanWarState warState;
        public CellDataMatrixModel warCellData;
        public Dictionary<string, ClanWarsFightsLog> warFightsLog;
        public ClanWarEnemyStats warStats;
        public DateTime serverTime;
    }

    /// <summary>
    /// Force to finish current war on server (cheat)!
    /// </summary>
    public class Cmd_forceStopClanWar : EmptyReqCmd<ForceStopClanWarCmdResponse>
    {
        public override string command
        {
            get { return "forceStopClanWar"; }
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }
    }

    #endregion

    #region cmd lock clan base

    public class Cmd_lockClanBase : Cmd
    {
        public enum Status
        {
            SUCCESS = 0,
            LOCKED = 1,
            NOT_IN_CLAN = 2,
            INVALID_ACCESS_LEVEL = 3,
        }

        public class Request : CmdRequest
        {
            new public Cmd.Parameters parameters = new Cmd.Parameters();

            public override string command
            {
                get { return "lockClanBase"; }
            }
        }

        public class Response : BaseResponse
        {
            public Status status;
            public string lockerPlayerId;
        }

        public Action<Response> OnResponse;

        public Cmd_lockClanBase()
        {
            BuildRequest(new Request());
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((Response) response);
        }
    }

    #endregion

    #region cmd start fight

    public class StartFightCmdParams : Cmd.Parameters
    {
        public DateTime clanWarEnd;
        public Coord coord;
    }

    public class StartFightCmdResponse : BaseResponse
    {
        public ClanWarRules.ErrorCode errorCode;
        public DateTime serverTime;
        public OpponentStatsPVP opponentStats;
        public string opponentRoomSetId;
        public Dictionary<string, int> enemyTrapsLevels;
        public List<string> activatedTraps;
        public List<string> deactivatedTraps;
        public RewardData reward;
        public Dictionary<string, int> robots;
    }

    /// <summary>
    /// Request to start clan war fight!
    /// </summary>
    public class Cmd_startFight : GenericCmd<StartFightCmdParams, StartFightCmdResponse>
    {
        public Cmd_startFight(StartFightCmdParams p) : base(p)
        {
        }

        public override string command
        {
            get { return "startFight"; }
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }
    }

    #endregion

    #region cmd unlock clan base

    public class Cmd_unlockClanBase : Cmd
    {
        public class Request : CmdRequest
        {
            new public Cmd.Parameters parameters = new Cmd.Parameters();

            public override string command
            {
                get { return "unlockClanBase"; }
            }
        }

        public class Response : BaseResponse
        {
            public string result;
        }

        public Action<Response> OnResponse;

        public Cmd_unlockClanBase()
        {
            BuildRequest(new Request());
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((Response) response);
        }

        protected override void HandleDefaultResponse()
        {
            if (null != OnResponse) OnResponse(new Response {result = "OK"});
        }
    }

    #endregion

    #region cmd update clan base setup

    public class Cmd_updateClanBaseSetup : GenericCmd<Cmd_updateClanBaseSetup.Request, Cmd_updateClanBaseSetup.Response>
    {
        public Cmd_updateClanBaseSetup(Cmd_updateClanBaseSetup.Request request) : base(request)
        {
        }

        public override string command
        {
            get { return "updateClanBaseSetup"; }
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }

        public class Request : Cmd.Parameters
        {
            public Dictionary<string, string> defendersSetup;
			
			public string clanMapId;
		}

        public class Response : BaseResponse
        {
            public ClanWarRules.ErrorCode errorCode;
        }
    }

    #endregion

    #region cmd update clan war

    public class UpdateClanWarCmdResponse : BaseResponse
    {
        public UpdateClanWarStatus status;
        public ClanWarState warState;
        public CellDataMatrixModel warCellData;
        public Dictionary<string, ClanWarsFightsLog> warFightsLog;
        public ClanWarEnemyStats warStats;
        public DateTime serverTime;
    }

    /// <summary>
    /// Get current war info
    /// </summary>
    public class Cmd_updateClanWar : EmptyReqCmd<UpdateClanWarCmdResponse>
    {
        public override string command
        {
            get { return "updateClanWar"; }
        }


        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }
    }

    #endregion

    #region cmd IAP validate GSS

    public class Cmd_IAPValidateGSS : Cmd
    {
        public class Request : CmdRequest
        {
            public new class Parameters : Cmd.Parameters
            {
                public class GSSIdentifier
                {
                    public Cmd_IAPValidateGSS.Request.Parameters.GSSAttribute deviceAttribute;
                    public Cmd_IAPValidateGSS.Request.Parameters.GSSAttribute userAttribute;

                    public static GSSIdentifier Create()
                    {
                        GSSIdentifier id = new GSSIdentifier();
                        id.deviceAttribute = new GSSAttribute() {type = "IDFA", value = Services.IAPs.GetIDFA()};
                        id.userAttribute = new GSSAttribute()
                            {type = "PlayerID", value = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId};
                        return id;
                    }
                }

                public class GSSAttribute
                {
                    public string type;
                    public string value;
                }

                public class GSSAnalyticsData
                {
                    private string analyticsEnvironment;
                    private string receiptEnvironment;
                    private string analyticsGameId;
                    public string localCurrencyCode;
                    public double localCurrencyAmount;
                }

                public class GSSValidationData
                {
                    public string productId;
                    public GSSStrore store;
                    public string payload;
                    public Cmd_IAPValidateGSS.Request.Parameters.GSSAnalyticsData analyticsData;
                    public Cmd_IAPValidateGSS.Request.Parameters.GSSIdentifier identifier;
                }

                public GSSValidationData data;

                new public static GSSStrore GetGSSStore()
                {
                    // avoid warning
                    GSSStrore store = GSSStrore.appstore;
#if UNITY_IOS
				store = GSSStrore.appstore;
#elif UNITY_ANDROID
				// AJavaTools will say whether it is
				store = AJavaTools.Properties.IsBuildAmazon() ? GSSStrore.amazon : GSSStrore.googleplay;
#endif
                    return store;
                }
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "IAPValidateGSS"; }
            }
        }

        public string productId;

        public Action<GSSIAPResponse> OnResponse;

        public Cmd_IAPValidateGSS(Request.Parameters args, string productId)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);

            this.productId = productId;
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }

        public override string GetStatusMessage()
        {
            return Localization.Strings.GetParticularString("Message when game requesting server to validate IAP purchase", "LID_YOUR_PURCHASE_IS_BEING_PROCESSED");
        }

        public override float TimeOut()
        {
            return Env.netflow.GetOperationTimeout(Services.OperationCode.RequestIAPGSSValidate);
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<GSSIAPResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((GSSIAPResponse) response);
        }

        protected override void HandleDefaultResponse()
        {
            if (null != OnResponse) OnResponse(new GSSIAPResponse());
        }
    }

    public class GSSIAPResponse : IAPResponse
    {
        /// <summary>
        /// use in case renewInfos field is not empty - the list of products with "orderStatus"= ACTIVE for which PAY_RENEWAL was generated will be in newRenewalsForProduct
        /// </summary>
        public List<SubscriptionState> newRenewalsForProduct;
    }

    #endregion

    #region cmd IAP validate GVS

    public class Cmd_IAPValidateGVS : Cmd
    {
        public class Request : CmdRequest
        {
            public new class Parameters : Cmd.Parameters
            {
                public class GVS2IOSPayload
                {
                    public System.String receipt { get; set; }

                    public System.String transactionId { get; set; }

                    public System.String productId { get; set; }

                    public override System.String ToString()
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();


                        sb.Append("GVS2IOSPayload = { ");

                        sb.Append(", receipt = ").Append(receipt);
                        sb.Append(", transactionId = ").Append(transactionId);
                        sb.Append(", productId = ").Append(productId);

                        sb.Append(" }");

                        return sb.ToString();
                    }
                }

                public class GVS2IOSPayloadWithOriginal
                {
                    public System.String receipt { get; set; }

                    public System.String transactionId { get; set; }
                    public System.String originalTransactionId { get; set; }

                    public System.String productId { get; set; }

                    public override System.String ToString()
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();


                        sb.Append("GVS2IOSPayload = { ");

                        sb.Append(", receipt = ").Append(receipt);
                        sb.Append(", transactionId = ").Append(transactionId);
                        sb.Append(", originalTransactionId = ").Append(originalTransactionId);
                        sb.Append(", productId = ").Append(productId);

                        sb.Append(" }");

                        return sb.ToString();
                    }
                }

                public class GVS2AnalyticsData
                {
                    public System.String localCurrencyCode { get; set; }

                    public double localCurrencyAmount { get; set; }

                    public override System.String ToString()
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();


                        sb.Append("GVS2AnalyticsData = { ");

                        sb.Append(", localCurrencyCode = ").Append(localCurrencyCode);
                        sb.Append(", localCurrencyAmount = ").Append(localCurrencyAmount);

                        sb.Append(" }");

                        return sb.ToString();
                    }
                }

                public class GVS2Attribute
                {
                    public System.String type { get; set; }

                    public System.String value { get; set; }

                    public override System.String ToString()
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();


                        sb.Append("GVS2Attribute = { ");

                        sb.Append(", type = ").Append(type.ToString());
                        sb.Append(", value = ").Append(value.ToString());

                        sb.Append(" }");

                        return sb.ToString();
                    }
                }

                public class GVS2Identifier
                {
                    public Request.Parameters.GVS2Attribute deviceAttribute { get; set; }


                    public Request.Parameters.GVS2Attribute userAttribute { get; set; }

                    public override System.String ToString()
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();


                        sb.Append("GVS2Identifier = { ");

                        sb.Append(", deviceAttribute = ").Append(deviceAttribute.ToString());
                        sb.Append(", userAttribute = ").Append(userAttribute.ToString());

                        sb.Append(" }");

                        return sb.ToString();
                    }
                }

                public class GVS2ValidationData
                {
                    public System.String store { get; set; }

                    public System.String payload { get; set; }


                    public Request.Parameters.GVS2AnalyticsData analyticsData { get; set; }


                    public Request.Parameters.GVS2Identifier identifier { get; set; }

                    public override System.String ToString()
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();


                        sb.Append("GVS2ValidationData = { ");

                        sb.Append(", store = ").Append(store.ToString());
                        sb.Append(", payload = ").Append(payload.ToString());
                        sb.Append(", analyticsData = ").Append(analyticsData.ToString());
                        sb.Append(", identifier = ").Append(identifier.ToString());

                        sb.Append(" }");

                        return sb.ToString();
                    }
                }

                public Request.Parameters.GVS2ValidationData data;


                public System.String productId;
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "IAPValidateGVS"; }
            }
        }

        public Action<IAPResponse> OnResponse;

        public string associatedProductId;

        public Cmd_IAPValidateGVS(Request.Parameters args, string productId)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);

            associatedProductId = productId;
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }

        public override string GetStatusMessage()
        {
            return Localization.Strings.GetParticularString("Message when game requesting server to validate IAP purchase", "LID_YOUR_PURCHASE_IS_BEING_PROCESSED");
        }

        public override float TimeOut()
        {
            return Env.netflow.GetOperationTimeout(Services.OperationCode.RequestIAPGVSValidate);
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<IAPResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((IAPResponse) response);
        }

        protected override void HandleDefaultResponse()
        {
            if (null != OnResponse) OnResponse(new IAPResponse());
        }
    }

    #endregion

    #region cmd subs validate

    public class Cmd_SubsValidate : Cmd
    {
        public class Request : CmdRequest
        {
            new public class Parameters : Cmd.Parameters
            {
                public int HCAmount;
            }

            public Request.Parameters parameters;

            public override string command
            {
                get { return "SubsValidate"; }
            }
        }

        public class Response : BaseResponse
        {
            public string result;
        }

        public Action<Response> OnResponse;

        public Cmd_SubsValidate(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            if (null != OnResponse) OnResponse((Response) response);
        }

        protected override void HandleDefaultResponse()
        {
            if (null != OnResponse) OnResponse(new Response {result = "OK"});
        }
    }

    #endregion
}
