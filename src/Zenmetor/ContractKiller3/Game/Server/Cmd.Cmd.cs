/*
 * Drives one server command from its built request to its handled response. A subclass sets its
 * request through BuildRequest, which stamps a process-wide id and, when SauronsEye is on and the
 * play state is loaded, snapshots the client state; Send encodes the request to JSON and hands it
 * to Env.telbeto with a per-command timeout. Update must then be polled: once the message
 * completes it keeps the raw payload and either builds the typed response, marks the command
 * Failed, or first runs CheckPlayStatesSync, which loads the server state and compares it with the
 * snapshot. Succeed and Failed call the virtual handlers only after the matching state has been
 * set.
 */
using System;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public abstract class Cmd
    {
        /// <summary>
        /// Written by Send, ReSend, Update, ForceSuccess and the load callback in
        /// CheckPlayStatesSync; Succeed and Failed read it to decide whether to run handlers.
        /// </summary>
        public CmdState state;
        public DateTime queuedTime;
        public DateTime succeededTime;
        public CustomGameServerMessageMessage telbetoCGSMessage;

        /// <summary>
        /// Shared by every command; each BuildRequest takes the current value and then increments
        /// it, so the first request gets id 0, the next 1.
        /// </summary>
        private static int globalMsgIndex = 0;
        protected CmdRequest request;
        protected object response;
        protected string responseJSONed;
        /// <summary>
        /// The load command of a pending sync check; once set, Update stops reading this command's
        /// own message, so the load callback alone decides the outcome.
        /// </summary>
        private Cmd_load cmdSync = null;
        /// <summary>
        /// Client state captured when the request was built; the success path runs the sync check
        /// only when this is non-null.
        /// </summary>
        private GameState clientStateSnapshot = null;
        /// <summary>
        /// Set by the load callback when the loaded state does not match the snapshot.
        /// </summary>
        private bool failedSauronsCheck = false;
        /// <summary>
        /// Null when no valid server time was available at send; used at most once by
        /// SetLastRequestTime and then cleared.
        /// </summary>
        private DateTime? requestSendingTime;

        protected void BuildRequest(CmdRequest request)
        {
            this.request = request;

            this.request.id = globalMsgIndex++;

            // Without both conditions no snapshot is taken, which later disables the sync check on
            // the success path.
            if (Env.props.SauronsEye && Env.flags.Has(EnvFlags.PlayStateLoaded))
            {
                clientStateSnapshot = Env.play.CloneState();
            }
        }

        protected abstract CmdFlow GetFlow();
        /// <summary>
        /// Evaluated through GetFlow on every read, so subclasses decide the flow.
        /// </summary>
        public CmdFlow flow { get { return GetFlow(); } }

        #region Success & Failed

        /// <summary>
        /// Runs only when the state is ReceivedResponse and the message completed and succeeded;
        /// HandleSucceed gets the raw message response before HandleResponse runs.
        /// </summary>
        public void Succeed()
        {
            if (state == CmdState.ReceivedResponse && telbetoCGSMessage.complete && telbetoCGSMessage.succeeded)
            {
                HandleSucceed(telbetoCGSMessage.response);
                HandleResponse();
            }
        }

        /// <summary>
        /// Runs HandleError only when the state is Failed and the message itself completed and
        /// failed.
        /// </summary>
        public void Failed()
        {
            if (state == CmdState.Failed && telbetoCGSMessage.complete && telbetoCGSMessage.failed)
            {
                HandleError(telbetoCGSMessage.response);
            }
        }

        virtual protected void HandleResponse()
        {
        }

        virtual protected void HandleError(CustomGameServerMessageResponse response)
        {
        }

        virtual protected void HandleSucceed(CustomGameServerMessageResponse response)
        {
        }

        /// <summary>
        /// ForceSuccess calls this; the base version throws, so only subclasses that override it
        /// can be forced.
        /// </summary>
        virtual protected void HandleDefaultResponse()
        {
            throw new Exception("Should only be handled by CmdFlow.Directive commands");
        }

        #endregion

        #region Printing

        /// <summary>
        /// Example result: "CGS REQUEST: {...} | CGS RESPONSE: {...}", where the response part is
        /// the raw payload string and is added only once response is non-null.
        /// </summary>
        public string GetPrintout()
        {
            string printout = "CGS REQUEST: " + GetRequestJSONed();
            
            if (response != null)
            {
                printout += " | CGS RESPONSE: " + responseJSONed;
            }

            return printout;
        }

        #endregion
        
        /// <summary>
        /// Cancels the pending message if any; the command state is left as it was.
        /// </summary>
        public void Terminate()
        {
            if (telbetoCGSMessage != null)
            {
                telbetoCGSMessage.Cancel();
            }
        }

        /// <summary>
        /// Skips the server entirely: the message is cancelled, the state becomes ReceivedResponse
        /// and HandleDefaultResponse supplies the reply.
        /// </summary>
        public void ForceSuccess()
        {
            if (this.flow != CmdFlow.Directive)
            {
                throw new Exception("Cannot be used for non CmdFlow.Directive commands");
            }

            telbetoCGSMessage.Cancel();
            this.state = CmdState.ReceivedResponse;

            succeededTime = Env.serverTime.UtcNow;

            HandleDefaultResponse();
        }

        public virtual string GetStatusMessage()
        {
            return null;
        }

        public string GetName()
        {
            // A type named Cmd_load gives "load"; TimeOut uses this name to look up the timeout.
            return GetType().Name.Replace("Cmd_", string.Empty);
        }

        /// <summary>
        /// State becomes SentAndWaitingForResponse before sending, so Update starts polling the new
        /// message.
        /// </summary>
        public void Send()
        {
            state = CmdState.SentAndWaitingForResponse;
            telbetoCGSMessage = Env.telbeto.SendCGSMessage(GetRequestJSONed(), TimeOut());

            // Cleared first so a send time from an earlier attempt is never reported when server
            // time is invalid now.
            requestSendingTime = null;
            if (Env.serverTime.HasValidServerTime)
            {
                requestSendingTime = Env.serverTime.UtcNow;
            }
        }

        /// <summary>
        /// Reuses the existing message object, so Send must have run before; the send time is
        /// recorded afresh.
        /// </summary>
        public void ReSend()
        {
            state = CmdState.SentAndWaitingForResponse;
            telbetoCGSMessage.Resend();

            requestSendingTime = null;
            if (Env.serverTime.HasValidServerTime)
            {
                requestSendingTime = Env.serverTime.UtcNow;
            }
        }

        public CmdRequest GetRequest()
        {
            return request;
        }

        /// <summary>
        /// The cast to T throws InvalidCastException when the request is not a T, yet the result is
        /// still typed as CmdRequest.
        /// </summary>
        public CmdRequest GetRequest<T>() where T : CmdRequest
        {
            return (CmdRequest)(T)request;
        }

        public String GetRequestJSONed()
        {
            return JSON.JSONCodec.Encode(request, false);
        }

        public object GetResponse()
        {
            return response;
        }

        public void Update()
        {
            // While a sync check is pending, the load command is polled here instead of this
            // command's message.
            if (Env.props.SauronsEye)
            {
                if (cmdSync != null && cmdSync.state == CmdState.SentAndWaitingForResponse)
                {
                    cmdSync.Update();
                    // The load is not queued, so its response reaches OnResponse only from here.
                    cmdSync.Succeed();
                }
            }

            // The cmdSync guard makes this block run only until a sync check starts, so the
            // payload is processed once.
            if (telbetoCGSMessage != null && telbetoCGSMessage.complete && cmdSync == null)
            {
                // The payload is cast to string here, so it must arrive as text.
                responseJSONed =(string) telbetoCGSMessage.response.payload;
                response = telbetoCGSMessage.response.payload;

                if (telbetoCGSMessage.succeeded)
                {
                    // When the check runs, the state and the built response wait on the comparison
                    // in CheckPlayStatesSync; until then response keeps the raw payload.
                    if (Env.props.SauronsEye && IsPlayStateSynchronizationRequired() && clientStateSnapshot != null)
                    {
                        CheckPlayStatesSync();
                    }
                    else
                    {
                        this.state = CmdState.ReceivedResponse;
                        succeededTime = Env.serverTime.UtcNow;

                        response = BuildResponse((string)telbetoCGSMessage.response.payload);

                        // Reports the send time to the rules once and clears it, so a later Update
                        // cannot report it again.
                        if (Env.flags.Has(EnvFlags.PlayStateLoaded) && requestSendingTime != null)
                        {
                            Env.play.rules.SetLastRequestTime(requestSendingTime.GetValueOrDefault());
                            requestSendingTime = null;
                        }
                    }
                }
                else
                {
                    // A failure whose description contains "CGS_FAILURE: " also triggers a state
                    // comparison, unless it mentions "Opponent not found"; any other failure ends
                    // as Failed at once.
                    if (Env.props.SauronsEye && telbetoCGSMessage.response.description.Contains("CGS_FAILURE: ")
                        && !telbetoCGSMessage.response.description.Contains("Opponent not found"))
                    {
                        CheckPlayStatesSync();
                    }
                    else
                    {
                        this.state = CmdState.Failed;
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses return false to skip the comparison on success.
        /// </summary>
        virtual protected bool IsPlayStateSynchronizationRequired()
        {
            return true;
        }

        /// <summary>
        /// Turns the raw JSON payload into the command's typed response object.
        /// </summary>
        abstract protected object BuildResponse(string response);

        /// <summary>
        /// A missing per-command timeout gives 0; a configured 30 gives 30f.
        /// </summary>
        public virtual float TimeOut()
        {
            int? operationTimeout = Env.netflow.GetCMDOperationTimeout(GetName());
            return operationTimeout == null ? 0 : operationTimeout.Value;
        }

        /// <summary>
        /// Sends a load command and marks this command Failed with a conflict error when the loaded
        /// state differs from the snapshot; otherwise the command ends as the server answered it.
        /// </summary>
        private void CheckPlayStatesSync()
        {
            // A load with default parameters fetches the server's view of the play state.
            cmdSync = new Cmd_load(new Cmd_load.Request.Parameters());
            // Three outcomes: mismatched states fail with a conflict error, matching states with a
            // succeeded message build the response, matching states with a failed message just
            // fail.
            cmdSync.OnResponse = (Cmd_load.Response loadResponse) =>
            {
                var loadState = loadResponse.data;
                failedSauronsCheck = !StateComparator.CompareStates(clientStateSnapshot, loadState);
                if (failedSauronsCheck)
                {
                    this.state = CmdState.Failed;
                    // Handlers reading this response afterwards see the conflict description and
                    // error type instead of what the server sent.
                    telbetoCGSMessage.response.description = "CGS_FAILURE: PlayState unsynced";
                    telbetoCGSMessage.response.errorType = zenmetor.Telbeto.ErrorType.RESOLVE_CONFLICT_ERROR;
                }
                else if (telbetoCGSMessage.succeeded)
                {
                    this.state = CmdState.ReceivedResponse;
                    succeededTime = Env.serverTime.UtcNow;
                    // Built from responseJSONed because response still holds the raw payload
                    // stored by Update.
                    response = BuildResponse(responseJSONed);

                    if (Env.flags.Has(EnvFlags.PlayStateLoaded) && requestSendingTime != null)
                    {
                        Env.play.rules.SetLastRequestTime(requestSendingTime.GetValueOrDefault());
                        requestSendingTime = null;
                    }
                }
                else
                {
                    this.state = CmdState.Failed;
                }
            };
            cmdSync.Send();
        }

        /// <summary>
        /// Request parameters carrying only the client version, used by the empty-request command
        /// bases.
        /// </summary>
        public class Parameters
        {
            public string version;

            public Parameters()
            {
                this.version = Env.version;
            }
        }
    }
}
