/*
 * Runs network operations one at a time: the current one is ongoingOperation and the rest wait in
 * pendingOperations in arrival order. An operation reports back through HandleOperationSucceed,
 * which starts the next queued one, or through HandleOperationException. That method turns the
 * fail code into a dialog caption, message and type. It then stores the error if handling is
 * deferred, attaches an automatic retry, close or update to the operation's finish, or sends a
 * NetworkErrorDesc to Env.networkWatchdog. Status flags choose between these paths,
 * FlushOperationsQueue waits for the queue to drain, and Restart drops all of this state.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Crittercism;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
    public class Netflow : Service
    {
        /// <summary>
        /// Bit flags (1, 2, 4) that can be set together in the status wrapper.
        /// </summary>
        [Flags]
        public enum Status
        {
            /// <summary>
            /// While set, HandleOperationException stores the error in the paused fields instead of
            /// acting on it.
            /// </summary>
            DefferExceptionHandling = 1 << 0,
            FlushingOperations      = 1 << 1,
            AutoResolverException            = 1 << 2,
        }

        public FlagsWrapper<Status> status = new FlagsWrapper<Status>();
        /// <summary>
        /// The one running operation. A failed operation stays here until Retry, Close or Restart
        /// acts on it, so queued operations wait behind it.
        /// </summary>
        private Operation ongoingOperation = null;
        private List<Operation> pendingOperations = new List<Operation>();

        /// <summary>
        /// The last error caught while handling was deferred. EnableExceptionsHandling replays it
        /// and DisableExceptionsHandling discards it.
        /// </summary>
        private Operation pausedExceptionOpp = null;
        private OperationError pausedExceptionErr = null;

        private GameAction flushingOperation = null;

        /// <summary>
        /// Per-command timeouts supplied from outside. Null until SetCMDOperationTimeout is called.
        /// </summary>
        private Dictionary<string, int> _cmdOperationTimeouts = null;

        /// <summary>
        /// Timeouts in seconds per operation code. DCPUpdate reads its entry as a real-time delay.
        /// </summary>
        private Dictionary<OperationCode, int> operationTimeouts = new Dictionary<OperationCode, int> {
            { OperationCode.TelbeToInit,                    40 },
            { OperationCode.DCPUpdate,                    30 },
            { OperationCode.StatusCheck,                  20 },
            { OperationCode.ServerRequest,                50 },
            { OperationCode.IAPPurchase,                  30 },
            { OperationCode.TelbeToAuthenticate,            15 },
            { OperationCode.TelbeToCGSMessage,              15 },
            { OperationCode.TelbeToLBPlayerEntry,           20 },
            { OperationCode.TelbeToLBEntriesByRankRange,    30 },
            { OperationCode.TelbeToABTesting,               10 },
            { OperationCode.TelbeToMail,                    10 },
            { OperationCode.RequestFindOpponent,          30 },
            { OperationCode.RequestIAPValidate,           50 },
            { OperationCode.RequestIAPGVSValidate,        50 },
            { OperationCode.RequestIAPGSSValidate,        50 },
            { OperationCode.RequestDuplicate,              7 },
            { OperationCode.RequestRetrivePlayerError,     5 },
            { OperationCode.ResendRequestLater,           60 },
            { OperationCode.NetworkConnection,             7 },
        };

        private Action<BaseResponse> brc;
        /// <summary>
        /// Custom accessors marked Synchronized lock on this instance, so adding and removing
        /// handlers from different threads does not lose updates to brc.
        /// </summary>
        public event Action<BaseResponse> cmdResponseReceived {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { brc = (Action<BaseResponse>)Delegate.Combine(brc, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { brc = (Action<BaseResponse>)Delegate.Remove(brc, value); }
        }

        /// <summary>
        /// Adds the code if it is missing, otherwise overwrites it.
        /// </summary>
        public void SetOperationTimeout(OperationCode opp, int maxTimeSec)
        {
            operationTimeouts[opp] = maxTimeSec;
        }

        public int GetOperationTimeout(OperationCode opp)
        {
            // The dictionary indexer throws KeyNotFoundException for a code missing from the
            // table.
            return operationTimeouts[opp];
        }

        public void SetCMDOperationTimeout(Dictionary<string, int> timeouts)
        {
            _cmdOperationTimeouts = timeouts;
        }
        
        /// <summary>
        /// Returns null both when no table was set and when the command has no entry, so callers
        /// can fall back to another timeout.
        /// </summary>
        public int? GetCMDOperationTimeout(string cmdName)
        {
            if (_cmdOperationTimeouts == null)
            {
                return null;
            }
            int result;
            if (_cmdOperationTimeouts.TryGetValue(cmdName, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Calls onFinished once nothing is queued, nothing is ongoing and no server command is
        /// waiting to start. Exception handling is re-enabled and auto-resolve is turned off first.
        /// </summary>
        public void FlushOperationsQueue(Action onFinished)
        {
            // Any error deferred earlier is replayed here before the flush begins.
            EnableExceptionsHandling();
            DisableAutoResolver();

            // A status check always goes through the queue first. StartOperation sets it as
            // ongoing, so the early exit below is taken only if the check already completed inside
            // its own Start.
            ExecuteOperation(new StatusCheck());
            if (pendingOperations.Count == 0 && ongoingOperation == null && Env.cgs.HasPendingMessages() == false) {
                onFinished.InvokeEvent();
                return;
            }

            // A flush already in progress is joined rather than restarted: the callback runs when
            // that flush finishes.
            if (flushingOperation != null && flushingOperation.actionState == ActionState.Started) {
                flushingOperation.OnFinish += delegate(GameAction obj) {
                    onFinished.InvokeEvent();
                };
                return;
            }

            status.Set(Status.FlushingOperations);
            // After one real-time second, the trigger polls until the queue is empty, nothing is
            // ongoing and no queued server command is in PendingForStart.
            flushingOperation = new ActionSequence(
                new ActionDelayRealtimeSec(1f),
                new ActionTrigger(delegate() {
                        return pendingOperations.Count == 0 && ongoingOperation == null &&
                            Env.cgs.GetQueue().FindAll(delegate(Zenmetor.ContractKiller3.Game.Server.Cmd cmd) {
                                    return cmd.state == Zenmetor.ContractKiller3.Game.Server.CmdState.PendingForStart;
                                }).Count == 0;
                    }
                )
            );

            // Clears the flushing flag before calling the caller's callback.
            flushingOperation.OnFinish += delegate(GameAction obj) {
                status.Reset(Status.FlushingOperations);
                onFinished.InvokeEvent();
            };
            flushingOperation.Start();
        }

        /// <summary>
        /// Starts at once only when idle. Otherwise the operation is appended and waits for
        /// HandleOperationSucceed to reach it.
        /// </summary>
        public void ExecuteOperation(Operation operation)
        {
            if (pendingOperations.Count == 0 && ongoingOperation == null) {
                StartOperation(operation);
            } else {
                pendingOperations.Add(operation);
            }
        }

        /// <summary>
        /// Takes the oldest queued operation, so operations start in arrival order.
        /// </summary>
        private void StartNextOperationInQueue()
        {
            if (pendingOperations.Count > 0) {
                Operation operation = pendingOperations[0];
                pendingOperations.Remove(operation);
                StartOperation(operation);
            }
        }

        /// <summary>
        /// Clears the defer flag before replaying, so the replayed error is handled rather than
        /// stored again. It is ignored if that operation is no longer the ongoing one.
        /// </summary>
        public void EnableExceptionsHandling()
        {
            status.Reset(Status.DefferExceptionHandling);
            if (pausedExceptionOpp != null) {
                HandleOperationException(pausedExceptionOpp, pausedExceptionErr);
            }
        }

        /// <summary>
        /// Sets the defer flag and drops any error stored earlier.
        /// </summary>
        public void DisableExceptionsHandling()
        {
            status.Set(Status.DefferExceptionHandling);
            pausedExceptionErr = null;
            pausedExceptionOpp = null;
        }

        public void EnableAutoResolver()
        {
            status.Set(Status.AutoResolverException);
        }

        public void DisableAutoResolver()
        {
            status.Reset(Status.AutoResolverException);
        }

        private void StartOperation(Operation operation)
        {
            // Set before Start so an operation that finishes or fails inside Start still matches
            // ongoingOperation.
            ongoingOperation = operation;
            operation.Start();
        }

        public void ReceivedResponse(BaseResponse response)
        {
            brc.InvokeEvent(response);
        }

        /// <summary>
        /// Clears whatever operation is ongoing, whatever opp is passed, then starts the next
        /// queued one.
        /// </summary>
        public void HandleOperationSucceed(Operation opp)
        {
            pendingOperations.Remove(ongoingOperation);
            ongoingOperation = null;
            StartNextOperationInQueue();
        }

        public void HandleOperationException(Operation opp, OperationError error)
        {
            // Errors from operations that are not the current one are dropped.
            if (opp != ongoingOperation) {
                return;
            }

            if (status.Has(Status.DefferExceptionHandling)) {
                pausedExceptionOpp = opp;
                pausedExceptionErr = error;
                return;
            }

            // Defaults, used as they are for fail codes not listed below: generic caption and
            // message, a Restart dialog, error code shown.
            string caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network error", "Cannot Connect to Server");
            string message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "UNKNOWN ERROR");
            ErrorDialogType dialogType = ErrorDialogType.Restart;
            bool forceCloseGameAfterClickOK = false;
            bool showErrCode = true;
            bool mustShowPrintoutUI = false;

            switch (error.failCode) {
            case OperationFailCode.ErrorOnLoadEnvironmentConfig:
            case OperationFailCode.ErrorOnLoadMaintenanceConfig:
            case OperationFailCode.ErrorOnLoadReferenceConfig:
            case OperationFailCode.ErrorOnLoadRefOverrideConfig:
            case OperationFailCode.ErrorOnLoadSuperPackConfig:
                // Config load failures caused by a full disk get the disk dialog. Other config
                // load failures get the connection message.
                if (error.errCode == OperationErrorCode.DISK_OUT_OF_FREE_SPACE)
                {
                    caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for disk error", "ERROR");
                    message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for disk error",
                            "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.");
                }
                else
                {
                    message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                            "UNABLE TO CONNECT TO SERVER. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
                }
                dialogType = ErrorDialogType.Restart;
                break;
            // The ban dialog type hides the error code.
            case OperationFailCode.PlayerIsBanned:
                caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "ERROR");
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                        "You were banned. Please contact Zenmetor Customer Service for details.");
                mustShowPrintoutUI = false;
                showErrCode = false;
                dialogType = ErrorDialogType.PlayerBanned;
                break;

            case OperationFailCode.ServerResponseTimeout:
            case OperationFailCode.ServerResponsedFail:
            case OperationFailCode.ServerExchangeLost:
            case OperationFailCode.TelbetoMessageError:
            case OperationFailCode.TelbetoException:
                // Retryable server errors offer Retry. Otherwise the error's own text is shown
                // only when it is flagged as localized.
                if (error.canBeRetried) {
                    message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                            "Please check your internet connection, then restart the game");
                    dialogType = ErrorDialogType.Retry;
                } else {
                    if (error.localizedMessage == false) {
                        message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                                "FAILED TO SYNCHRONIZE WITH SERVER");
                    } else {
                        message = error.message;
                    }
                    dialogType = ErrorDialogType.Restart;
                }
                break;

            case OperationFailCode.IAPProductsValidationFail:
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                        "UNABLE TO COMPLETE TRANSACTION. PLEASE TRY AGAIN");
                dialogType = ErrorDialogType.RetryOrClose;
                break;
            
            case OperationFailCode.IAPTransactionFail:
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                        "UNABLE TO COMPLETE TRANSACTION. PLEASE TRY AGAIN");
                dialogType = ErrorDialogType.Close;
                break;
            
            case OperationFailCode.IAPPurchaseValidationFail:
            case OperationFailCode.IAPPurchaseValidationReject:
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", 
                        "Please restart the game to reconnect to the network");
                dialogType = ErrorDialogType.Restart;
                break;
            
            case OperationFailCode.DCPFailed:
            case OperationFailCode.DCPConfigsFailed:
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                        "Please check your internet connection, then restart the game");
                dialogType = ErrorDialogType.Restart;
                // When the failing operation is a status check, the error code is hidden.
                if (error.oppCode == OperationCode.StatusCheck) {
                    showErrCode = false;
                }
                break;

            // Both version failures from DCPUpdate lead to an Update dialog. With the
            // auto-resolver on, that dialog becomes opening the store link.
            case OperationFailCode.DCPClientObsolete:
            case OperationFailCode.DCPClientDeprecated:
                caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "VERSION UPDATE");
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", 
                        "A NEW VERSION OF THE GAME IS REQUIRED. PLEASE UPDATE  THE GAME TO CONTINUE PLAYING");
                mustShowPrintoutUI = false;
                showErrCode = false;
                dialogType = ErrorDialogType.Update;
                break;
            
            case OperationFailCode.ServerChangedVersion:
                caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "CONTENT UPDATE");
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", 
                        "NEW CONTENT IS AVAILABLE. PLEASE, RESTART THE GAME");
                mustShowPrintoutUI = false;
                showErrCode = false;
                dialogType = ErrorDialogType.Restart;
                break;
            
            case OperationFailCode.ServerMaintenance:
                caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network maintenance", "SERVER MAINTENANCE");
                // Maintenance and throttle dialogs show the server-supplied message text.
                message = error.message;
                mustShowPrintoutUI = false;
                showErrCode = false;
                dialogType = ErrorDialogType.Restart;
                break;

            case OperationFailCode.ServerThrottle:
                caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network maintenance", "SERVER OVERLOADED");
                message = error.message;
                mustShowPrintoutUI = false;
                showErrCode = false;
                dialogType = ErrorDialogType.Restart;
                break;

            case OperationFailCode.DiskOutOfFreeSpace:
                caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for disk error", "ERROR");
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for disk error",
                        "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.");
                dialogType = ErrorDialogType.Restart;
                break;

            case OperationFailCode.AuthenticationFail:
            case OperationFailCode.AuthenticationTimeout:
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error",
                        "UNABLE TO CONNECT TO SERVER. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
                dialogType = ErrorDialogType.Retry;
                break;

            case OperationFailCode.OperationTimeout:
                message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "UNABLE TO CONNECT TO SERVER. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");

                // DCPUpdate timeouts always arrive with canBeRetried false, so they get Restart.
                if (error.canBeRetried)
                {
                    dialogType = ErrorDialogType.Retry;
                }
                else
                {
                    dialogType = ErrorDialogType.Restart;
                }
                break;

            default:
                break;
            }

            mustShowPrintoutUI = false;
            if (forceCloseGameAfterClickOK && dialogType == ErrorDialogType.Close) {
                Close();
                return;
            }

            // Every error that reaches this point is logged as a handled exception, whether or not
            // a dialog follows.
            Crittercism.LogHandledException(new Exception(error.GetPrintout()));

            // With auto-resolve on, Retry, RetryOrClose, Close and Update are handled without a
            // dialog. Restart and PlayerBanned still fall through to the dialog.
            if (status.Has(Status.AutoResolverException)) {
                Action<GameAction> finishAction = null;

                switch (dialogType) {
                case ErrorDialogType.Retry:
                case ErrorDialogType.RetryOrClose:
                    // Each handler removes itself after running, so it fires on only one finish.
                    // This works because finishAction is assigned before the operation can finish.
                    finishAction = delegate(GameAction obj) {
                        Retry();
                        opp.OnFinish -= finishAction;
                    };
                    break;
                case ErrorDialogType.Close:
                    finishAction = delegate(GameAction obj) {
                        Close();
                        opp.OnFinish -= finishAction;
                    };
                    break;
                case ErrorDialogType.Update:
                    finishAction = delegate(GameAction obj) {
                        UnityEngine.Application.OpenURL(ForcedUpdate.GetUpdateURL());
                        opp.OnFinish -= finishAction;
                    };
                    break;
                }

                // The action runs when the operation finishes. DCPUpdate calls this before its
                // Finish, so the handler is attached in time.
                if (finishAction != null) {
                    opp.OnFinish += finishAction;
                    return;
                }
            }

            var errorInfo = new NetworkErrorDesc();
            errorInfo.caption = caption;
            errorInfo.message = message;
            // A hidden error code becomes an empty string rather than null.
            errorInfo.errCode = showErrCode ? error.GetErrorPath() : string.Empty;
            if (mustShowPrintoutUI) {
                errorInfo.printoutUI = error.GetPrintoutForUI();
            }
            errorInfo.dialogType = dialogType;
            Env.networkWatchdog.ErrorDispatch(errorInfo);
        }

        /// <summary>
        /// Returns the service to its start state: all flags cleared, the ongoing operation
        /// terminated, queue, deferred error and flush dropped, and watchdog dialogs cleared.
        /// </summary>
        public void Restart()
        {
            status = new FlagsWrapper<Status>();
            if (ongoingOperation != null) {
                // An operation that is already finished or terminated is not terminated again. A
                // throw during termination is logged so the rest of the reset still runs.
                try {
                    if (ongoingOperation.actionState != ActionState.Finished &&
                        ongoingOperation.actionState != ActionState.Terminated)
                            ongoingOperation.Terminate();
                } catch (Exception e) {
                    Crittercism.LogHandledException(e);
                }
            }
            // Allows the invalid purchase warning to appear again in the new session.
            _invalidIAPShowedOnThisSession = false;
            ongoingOperation = null;
            pausedExceptionErr = null;
            pausedExceptionOpp = null;
            if (flushingOperation != null) {
                flushingOperation.Terminate();
            }
            pendingOperations.Clear();
            DisableAutoResolver();

            Env.networkWatchdog.Reset();
            Env.networkWatchdog.ClearDialogs();
        }

        /// <summary>
        /// Does nothing when no operation is ongoing. Otherwise the operation itself decides how to
        /// retry; DCPUpdate restarts from Start.
        /// </summary>
        public void Retry()
        {
            if (HasOngoingOperation()) {
                ongoingOperation.Retry();
            }
        }

        /// <summary>
        /// The watchdog is reset even when there is no ongoing operation.
        /// </summary>
        public void Close()
        {
            if (HasOngoingOperation()) {
                ongoingOperation.Close();
            }
            Env.networkWatchdog.Reset();
        }

        public bool HasOngoingOperation()
        {
            return ongoingOperation != null;
        }

		/// <summary>
		/// Example: queue [A, B] with C ongoing gives "Queue: A | B | Ongoing: C". An empty queue
		/// gives "Queue:  | Ongoing: C".
		/// </summary>
		public string GetDebugInfo()
		{
		    string queue = LangUtils.JoinToString(pendingOperations, o => o.GetDebugInfo(), " | ");
		    string ongoing = ongoingOperation == null ? "" : " | Ongoing: " + ongoingOperation.GetDebugInfo();
		    return "Queue: " + queue + ongoing;
		}

        /// <summary>
        /// Limits the invalid purchase warning to once per session. Restart resets it.
        /// </summary>
        private bool _invalidIAPShowedOnThisSession = false;
        public void HandleInvalidIAPException()
        {
            // Nothing is shown before the game has started or after the warning was already shown.
            if (!Env.flags.Has(EnvFlags.GameStarted) || _invalidIAPShowedOnThisSession)
            {
                return;
            }
            _invalidIAPShowedOnThisSession = true;

            // A single OK button whose callback does nothing. The second button is empty and has
            // no callback.
            GirlStandardDialog.Create(
                Zenmetor.Localization.Strings.GetString("LID_WARNING"), 
                Zenmetor.Localization.Strings.GetString("LID_CANT_CONNECT_TO_APPLE_FOR_VERIFY_IAP_SORRY_IT_CAN_TAKE_SOME_TIME"),
                Zenmetor.Localization.Strings.GetString("LID_OK"),
                delegate() {},
                string.Empty,
                null);
        }
    }
}
