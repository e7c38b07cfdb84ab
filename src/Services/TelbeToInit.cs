/*
 * Prepares the network session. It fetches the environment configuration from the startup URL,
 * applies its timeouts and retry count, and then initializes and connects the telbeto client.
 * Start waits one frame, enters modal mode and runs AttemptOperation. In parallel, a real-time
 * delay of the TelbeToInit timeout fails the operation if it is still started. The callbacks
 * passed to DCPGetEnvironment either block on forced update, maintenance or throttle, or map
 * version, config and exception failures to error codes. Both finish methods leave modal mode
 * first and then return early once the operation is terminated. Errors from this class are marked
 * as not retryable.
 */
using UnityEngine;
using Zenmetor;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using Zenmetor.DynamicContentPipeline;

namespace Services
{
    public class TelbeToInit : Operation
    {
        /// <summary>
        /// Clear recreates this on each Start. The DCP callbacks fill it in, and FinishWithError
        /// hands it to netflow.
        /// </summary>
        private OperationError error;
        private GameAction operationSequence;
        /// <summary>
        /// Raised with the environment result once the forced-update check passes, before the
        /// maintenance and throttle checks. Listeners can therefore receive a result even when the
        /// operation then fails for maintenance.
        /// </summary>
        public System.Action<DCPGetEnvironment.Result> OnDCPGetEnvironmentSuccess;
        private GameAction timeoutSequence;

        public TelbeToInit()
        {
        }

        public override string GetPrintout()
        {
            return base.GetPrintout();
        }

        public override void Start()
        {
            NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.TelbeToInit);
            base.Start();
            Clear();
            status.Set(Operation.Status.EXECUTING);

            timeoutSequence = new ActionSequence(
                new ActionWait1Frame(),
                new ActionCall(
                    delegate ()
                    {
                        // Modal mode is entered here and left at the start of both finish methods.
                        // A termination that leads to neither finish method does not leave it.
                        EnterModalMode(string.Empty);
                        AttemptOperation();
                    }
                ),
                new ActionDelayRealtimeSec( Env.netflow.GetOperationTimeout(OperationCode.TelbeToInit) ),
                new ActionCall(
                    delegate()
                    {
                        // If the operation finished or was terminated earlier, it is no longer
                        // Started, so the timeout does nothing.
                        if (actionState == ActionState.Started)
                        {
                            error.failCode = OperationFailCode.OperationTimeout;
                            error.errCode = OperationErrorCode.TIMEOUT;
                            FinishWithError();
                        }
                    }
                )
            );

            timeoutSequence.Start();
        }

        private void Clear()
        {
            this.error = new OperationError() {oppCode = OperationCode.TelbeToInit};
        }

        /// <summary>
        /// Start rebuilds the error and both sequences. Errors from this class set canBeRetried to
        /// false, though, so the retry decision rests with the caller.
        /// </summary>
        public override void Retry()
        {
            base.Retry();
            Start();
        }
 
        private void AttemptOperation()
        {
            operationSequence = new ActionSequence(
                new ActionCall(
                    delegate
                    {
                        operationStatus.text = Strings.GetParticularString("Message when game tries to initialize network", "LID_INITIALIZING");
                    }
                ),
                new DCPGetEnvironment(
                    Env.props.GetStartupUrl(),
                    true,
                    (result) =>
                    {
                        // Unless the offline proxy flag is set, the forced-update file must be
                        // confirmed online. Otherwise the operation fails before any listener sees
                        // the result.
                        if (!Env.flags.Has( EnvFlags.UsesOfflineProxy ) && 
                            !ForcedUpdate.IsConfirmedOnline())
                        {
                            error.errCode = OperationErrorCode.FORCE_UPDATE_IS_NOT_CONFIRMED_ONLINE;
                            error.failCode = OperationFailCode.DCPFailed;
                            error.message = "Unable to load ForcedUpdate.xml";
                            FinishWithError();
                            return;
                        }

                        LangUtils.InvokeEvent( OnDCPGetEnvironmentSuccess, result );
                        
                        // Maintenance blocks every player unless CanAvoidMaintenance returns true.
                        if (result.maintenanceState.status == DCPGetEnvironment.Result.MaintenanceState.Status.ON && !DCPGetEnvironment.CanAvoidMaintenance())
                        {
                            Env.gameAnalytics.APP__MAINTENANCE();
                            error.failCode = OperationFailCode.ServerMaintenance;
                            error.errCode = OperationErrorCode.MAINTENANCE;
                            error.message = Strings.GetParticularString("System message", result.maintenanceState.message);
                            FinishWithError();
                            return;
                        }

                        // Throttling blocks only players who have no TelbeTo.Registered value
                        // saved in PlayerPrefs. Players who have one continue with the normal
                        // setup.
                        if (result.maintenanceState.throttle == DCPGetEnvironment.Result.MaintenanceState.Throttle.ON && !DCPGetEnvironment.CanAvoidMaintenance())
                        {
                            string playerRegistered = PlayerPrefs.GetString( "TelbeTo.Registered", string.Empty );
                            if (playerRegistered == string.Empty)
                            {
                                Env.gameAnalytics.APP__MAINTENANCE();
                                error.failCode = OperationFailCode.ServerThrottle;
                                error.errCode = OperationErrorCode.THROTTLING;
                                error.message = Strings.GetParticularString("System message", result.maintenanceState.throttleMessage);
                                FinishWithError();
                                return;
                            }
                        }

                        // The PvP throttle lock is cleared only when maintenance can be avoided.
                        // Otherwise it is left as it was.
                        if (DCPGetEnvironment.CanAvoidMaintenance())
                        {
                            Env.pvpLockedByThrottle = false;
                        }

                        // The timeouts sent by the server overwrite netflow's values. Start
                        // already read the TelbeToInit timeout, so a new value for it applies only
                        // from the next Start.
                        if (result.environmentState.timeouts != null)
                        {
                            foreach (var timeout in result.environmentState.timeouts)
                            {
                                Env.netflow.SetOperationTimeout(timeout.Key, timeout.Value);
                            }
                        }

                        Env.netflow.SetCMDOperationTimeout(result.environmentState.cmdTimeouts);
                        Env.networkWatchdog.SetMaxRetryCount(result.environmentState.maxRetryCount);
                        
                        // FinishWithSucceed follows Connect directly, with no check here that the
                        // connection is established. IAPPurchase, by contrast, waits on
                        // IsConnectionEstablished before buying.
                        Env.telbeto.Initialize(
                            result.environmentState.cgsId,
                            result.environmentState.gameId,
                            result.environmentState.edgeServerUrl);

                        Env.telbeto.Connect();
                        FinishWithSucceed();
                    },
                    () =>
                    {    
                        // The obsolete-client and deprecated-client callbacks both use
                        // INVALID_VERSION and differ only in failCode.
                        error.failCode = OperationFailCode.DCPClientObsolete;
                        error.errCode = OperationErrorCode.INVALID_VERSION; 
                        FinishWithError();
                    },

                    () =>
                    {    
                        error.failCode = OperationFailCode.DCPClientDeprecated;
                        error.errCode = OperationErrorCode.INVALID_VERSION; 
                        FinishWithError();
                    },

                    ( errCode ) => 
                    {
                        error.failCode = OperationFailCode.DCPConfigsFailed;
                        error.errCode = errCode;
                        FinishWithError();
                    },
                    ( exception, errCode, checkReportFiles ) => 
                    {
                        // The failCode starts as DiskOutOfFreeSpace or DCPFailed, depending on the
                        // exception type. The report-file scan below may then replace both codes.
                        error.errCode = errCode;

                        if( exception is DiskOutOfFreeSpaceException )
                        {
                            error.failCode = OperationFailCode.DiskOutOfFreeSpace;
                        }
                        else
                        {
                            error.failCode = OperationFailCode.DCPFailed;
                        }
               
                        // Only the first reported file whose online state maps to an error is
                        // used. If its name contains "Environment" or "Maintenance", the failCode
                        // changes accordingly; otherwise only the errCode is replaced. For
                        // example, one file that loaded and one failed file whose name contains
                        // "Maintenance" give ErrorOnLoadMaintenanceConfig with that file's code.
                        if (errCode == OperationErrorCode.ERROR_ON_LOAD_ENVIRONMENT_CONFIGS && checkReportFiles != null) 
                        {
                            foreach (var info in checkReportFiles) 
                            {
                                var code = OperationError.GetErrorCodeFromFileState( info.onlineState );
                                if (code != OperationErrorCode.NO_ERROR)
                                {
                                    if (info.Filename.Contains("Environment"))
                                    {
                                        error.failCode = OperationFailCode.ErrorOnLoadEnvironmentConfig;
                                    }
                                    else if (info.Filename.Contains("Maintenance"))
                                    {
                                        error.failCode = OperationFailCode.ErrorOnLoadMaintenanceConfig;
                                    }

                                    error.errCode = code;
                                    break;
                                }
                            }
                        }
                        
                        // This reads the exception's message and stack trace, so this callback
                        // expects an exception object.
                        error.message = exception.Message;
                        error.printout = "StackFrames: " + exception.StackTrace;

                        FinishWithError();
                    },

                    operationStatus
                )
            );            
            
            operationSequence.Start();
        }

        protected override void Release()
        {     
            base.Release();
        }       

        /// <summary>
        /// Sends the Finished analytics event and stops both sequences. Terminate and
        /// FinishWithError both call it, so the error path also sends the Finished event, but
        /// through this method.
        /// </summary>
        private void TerminateOperation()
        {
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.TelbeToInit);
            if (operationSequence != null) { operationSequence.Terminate(); }
            if (timeoutSequence != null) { timeoutSequence.Terminate(); }
        }

        public override void Terminate()
        {
            base.Terminate();
            TerminateOperation();
        }

        private void FinishWithSucceed()
        {
            // Modal mode is left even when the operation was already terminated, so the modal
            // state is cleared before the early return.
            LeaveModalMode();

            if (actionState == ActionState.Terminated) return;

            status.Reset(Operation.Status.EXECUTING);
            status.Reset(Operation.Status.SOLVING_PROBLEM);
            status.Set(Operation.Status.SUCCEEDED);
            Env.netflow.HandleOperationSucceed(this);
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.TelbeToInit);
            Finish();
            LangUtils.InvokeEvent(OnSucceed);
        }

        private void FinishWithError()
        {
            LeaveModalMode();

            if (actionState == ActionState.Terminated) return;
            // Stopping the sequences here keeps the timeout from calling FinishWithError a second
            // time after a DCP failure.
            TerminateOperation();
            status.Reset(Operation.Status.EXECUTING);
            status.Reset(Operation.Status.SOLVING_PROBLEM);
            status.Set(Operation.Status.FAILED);
            // Set just before the error is handed to netflow, so every failure from this class,
            // timeout included, is reported as not retryable.
            error.canBeRetried = false;
            Env.netflow.HandleOperationException(this, error);
            Finish();
        }
    }
}
