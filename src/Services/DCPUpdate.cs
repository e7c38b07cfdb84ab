/*
 * Runs the content update as a network operation that Netflow queues. Start resets state and
 * starts a timeout sequence. One frame later, that sequence enters modal mode and calls
 * AttemptOperation. AttemptOperation waits for the connection, marks the operation authenticated
 * and runs DCPGetContent; its callbacks either start the DCPSuccess coroutine or fill the shared
 * error and call FinishWithError. DCPSuccess loads reference configs one step at a time, polling
 * each asynchronous step every frame and stopping at the first exception. Both finish paths report
 * to Env.netflow, and the timeout can only fail the operation before the connection is reached.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenmetor;
using Zenmetor.AOps;
using Zenmetor.Localization;
using Zenmetor.Crittercism;
using Zenmetor.ContractKiller3;
using Zenmetor.DynamicContentPipeline;

namespace Services
{
    public class DCPUpdate : Operation
    {
        /// <summary>
        /// Shared failure record that each failure path fills in before calling FinishWithError.
        /// Clear replaces it on every Start, so a retry never carries an old fail code.
        /// </summary>
        private OperationError error;
        /// <summary>
        /// The current connect-and-download sequence. AttemptOperation terminates it before
        /// building a new one, so an ARINV reconnect never leaves two sequences running.
        /// </summary>
        private GameAction operationSequence;

        /// <summary>
        /// Set to true once the connection trigger passes. After that the timeout check does
        /// nothing, so content download and config loading are not bounded by the timeout.
        /// </summary>
        private bool authenticated = false;
        /// <summary>
        /// Counts ARINV reconnects since the last Start. With the limit of 3, the first three ARINV
        /// failures reconnect and the fourth ends the operation.
        /// </summary>
        private Int32 abTestingAttempts;
        private int MAX_ARINV_RETRY_ATTEMPTS = 3;

        /// <summary>
        /// Runs the initial attempt and the timeout check in one sequence. TerminateOperation stops
        /// it.
        /// </summary>
        private GameAction timeoutSequence;

        public DCPUpdate()
        {
        }

        /// <summary>
        /// Analytics is logged first, then base start, then Clear, so the EXECUTING flag is set on
        /// fresh state.
        /// </summary>
        public override void Start()
        {
            NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.DCPUpdate);
            base.Start();
            Clear();
            status.Set(Status.EXECUTING);

            // The timeout delay starts after the one-frame wait and the first attempt, and counts
            // real seconds. The DCPUpdate entry in the Netflow table gives 30 unless
            // SetOperationTimeout changed it.
            timeoutSequence = new ActionSequence(
                new ActionWait1Frame(),
                new ActionCall(delegate() {
                    EnterModalMode(string.Empty);
                    AttemptOperation();
                }),
                new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.DCPUpdate)),
                new ActionCall(delegate() {
                    // The operation fails only if the connection was never reached and it is still
                    // running. A terminated or finished operation is left alone.
                    if (authenticated == false && actionState == ActionState.Started) {
                        error.failCode = OperationFailCode.OperationTimeout;
                        error.errCode = OperationErrorCode.TIMEOUT;

                        FinishWithError();
                    }
                })
            );

            timeoutSequence.Start();
        }

        private void Clear()
        {
            authenticated = false;
            error = new OperationError {
                oppCode = OperationCode.DCPUpdate
            };
            abTestingAttempts = 0;
        }

        /// <summary>
        /// Start calls Clear, so a retry begins with a new error record and zero ARINV attempts.
        /// </summary>
        public override void Retry()
        {
            base.Retry();
            Start();
        }

        /// <summary>
        /// Coroutine for the success callback. It records A/B test ids, then assigns, caches and
        /// refreshes references in that order and finalizes them. Each step is polled once per
        /// frame, and any exception ends the operation as DCPConfigsFailed.
        /// </summary>
        private IEnumerator DCPSuccess(DCPGetContent.Result result)
        {
            GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(1, "Loading configs 70%"));
            Env.crittercism.LeaveBreadcrumb("loading_configs_70");

            if (result.ABTestingResolve != null) {
                // TryGetValue writes straight into the Env.ids field. On a missing key, the field
                // is then set to "Unresolved" so later readers never see the default value.
                if (result.ABTestingResolve.TryGetValue("VariantId", out Env.ids.abTestingVariantID) == false) {
                    Env.ids.abTestingVariantID = "Unresolved";
                }
                if (result.ABTestingResolve.TryGetValue("referenceId", out Env.ids.abTestingReferenceID) == false) {
                    Env.ids.abTestingReferenceID = "Unresolved";
                }
                if (result.ABTestingResolve.TryGetValue("reference", out Env.ids.abTestingReferenceURL) == false) {
                    Env.ids.abTestingReferenceURL = "Unresolved";
                }
                if (result.ABTestingResolve.TryGetValue("reference_override", out Env.ids.abTestingReferenceOverrideURL) == false) {
                    Env.ids.abTestingReferenceOverrideURL = "Unresolved";
                }
                
                // The A/B test analytics event is sent only when a resolve map came back.
                Env.gameAnalytics.APP__AB_TEST();
            }
            // Assigned whether or not a resolve map was present.
            Env.ab_group = result.ABTestingVairiantId;
            
            // init settings in MT entyties
            EntityValuesSetterData.Init();

            // Polls the assign step once per frame until it finishes, without blocking the main
            // thread.
            IFunc<IClientRuntimeReference> assignReferenceOp = Env.play.AssignReference(result.reference);
            while (assignReferenceOp.isFinished == false) {
                yield return null;
            }
            
            // free map
            EntityValuesSetterData.Release();

            // The setter map has already been released above, so it is freed on failure as well as
            // on success.
            if (assignReferenceOp.exception != null) {
                Crittercism.LogHandledException(assignReferenceOp.exception);
                error.failCode = OperationFailCode.DCPConfigsFailed;
                error.errCode = OperationErrorCode.ERROR_ON_DECODE_REFERENCE_CONFIGS;
                FinishWithError();
                yield break;
            }

            // cache all references
            GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(1, "Loading configs 80%"));
            Env.crittercism.LeaveBreadcrumb("loading_configs_80");
            // Caching runs only after the reference was assigned without error.
            IOperation cacheReferenceOp = Env.play.CacheAllReferences();
            while (cacheReferenceOp.isFinished == false) {
                yield return null;
            }
            if (cacheReferenceOp.exception != null) {
                Crittercism.LogHandledException(cacheReferenceOp.exception);
                error.failCode = OperationFailCode.DCPConfigsFailed;
                error.errCode = OperationErrorCode.ERROR_ON_DECODE_REFERENCE_CONFIGS;
                FinishWithError();
                yield break;
            }

            GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(1, "Loading configs 90%"));
            Env.crittercism.LeaveBreadcrumb("loading_configs_90");
            // Overrides are initialised only when the result carries them. The refresh below then
            // applies them.
            if (result.reference_override != null) {
                Env.overrides.Init(result.reference_override, Env.OnOverrideChanged);
            }
            // Waits one frame between override setup and the refresh.
            yield return null;

            // Applying ClientReferenceConfig's overrides.
            IOperation refreshReferenceOp = Env.play.RefreshAllReferences();
            while (refreshReferenceOp.isFinished == false) {
                yield return null;
            }
            // A failed refresh ends the operation with a config error.
            if (refreshReferenceOp.exception != null) {
                // Logged as a handled exception, then reported with the same codes as the assign
                // and cache failures.
                Crittercism.LogHandledException(refreshReferenceOp.exception);
                error.failCode = OperationFailCode.DCPConfigsFailed;
                error.errCode = OperationErrorCode.ERROR_ON_DECODE_REFERENCE_CONFIGS;
                FinishWithError();
                yield break;
            }
            // Reached only when assign, cache and refresh all succeeded.
            Env.play.FinalizeReferenceLoading();
            
            GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(1, "Loading configs 100%"));
            Env.crittercism.LeaveBreadcrumb("loading_configs_100");

            FinishWithSucceed();
        }

        /// <summary>
        /// Builds and starts the sequence: show status text, wait for the connection, set
        /// authenticated, run DCPGetContent. The ARINV path calls this method again to restart from
        /// the connection wait.
        /// </summary>
        private void AttemptOperation()
        {
            if (operationSequence != null) {
                operationSequence.Terminate();
            }

            operationSequence = new ActionSequence(
                new ActionCall(delegate() {
                    operationStatus.text = Strings.GetParticularString("Message when game tries to connect to server",
                        "LID_AUTHENTICATING");
                }),

                new ActionTrigger(
                    delegate() {
                        // Holds the sequence until the connection is up. Only after this does the
                        // timeout stop applying.
                        return Env.telbeto.IsConnectionEstablished();
                    }
                ),

                new ActionCall(delegate() {
                    authenticated = true;
                }),

                new DCPGetContent(
                    delegate(DCPGetContent.Result result) {
                        // The coroutine runs on Env.coroutineStarter. Its finish methods return
                        // early if the operation was terminated in the meantime.
                        UnityOperations.FromRoutine(DCPSuccess(result), Env.coroutineStarter);
                    },
                    delegate() { //upgradeDelegate
                        // Client version is below the required one. Netflow shows this as an
                        // update dialog.
                        error.failCode = OperationFailCode.DCPClientObsolete;
                        error.errCode  = OperationErrorCode.INVALID_VERSION;
                        FinishWithError();
                    },
                    delegate() {
                        // Uses the same error code as the obsolete case, but the fail code is
                        // different.
                        error.failCode = OperationFailCode.DCPClientDeprecated;
                        error.errCode  = OperationErrorCode.INVALID_VERSION;
                        FinishWithError();
                    },
                    delegate(OperationErrorCode errCode) {
                        // The content pipeline reported a config failure with its own error code,
                        // which is passed through unchanged.
                        error.failCode = OperationFailCode.DCPConfigsFailed;
                        error.errCode  = errCode;
                        FinishWithError();
                    },
                    delegate(Exception exception, OperationErrorCode errCode, Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo[] checkReportFiles) {
                        // Set first so every later branch starts from the pipeline's code. It may
                        // then be replaced by ARINV_LIMIT_OUT or by a per-file code.
                        error.errCode = errCode;

                        //We need to reconnect after receiving ARINV failed exception. As a temprorary fix
                        var exceptionName = exception.Message.AsAbbreviature();
                        // Example: with attempts at 2, this reconnects, raises the count to 3 and
                        // retries. The next ARINV then sets ARINV_LIMIT_OUT and falls through to
                        // fail.
                        if (exceptionName == "ARINV")
                        {
                            if (abTestingAttempts < MAX_ARINV_RETRY_ATTEMPTS)
                            {
                                Env.telbeto.ReConnect();
                                abTestingAttempts++;
                                // Restarts the whole sequence after reconnecting. The return skips
                                // FinishWithError.
                                AttemptOperation();
                                return;
                            }
                            error.errCode = OperationErrorCode.ARINV_LIMIT_OUT;
                        }
                        
                        // A disk-space exception gets its own fail code, so Netflow shows the disk
                        // dialog instead of the generic one.
                        if (exception is DiskOutOfFreeSpaceException)
                        {
                            error.failCode = OperationFailCode.DiskOutOfFreeSpace;
                        }
                        else
                        {
                            error.failCode  = OperationFailCode.DCPFailed;
                        }
                        // Tests the errCode parameter, not error.errCode, so an earlier
                        // ARINV_LIMIT_OUT does not stop the per-file check.
                        if (errCode == OperationErrorCode.ERROR_ON_LOAD_GAME_CONFIGS && checkReportFiles != null) {
                            //localFile is corrupted.  figure out which one.
                            foreach (var file in checkReportFiles) {
                                OperationErrorCode errCodeFromFileState = OperationError.GetErrorCodeFromFileState(file.onlineState);
                                if (errCodeFromFileState != 0) {
                                    // "reference_override" is checked before "reference" because a
                                    // name like "reference_override.json" contains both. If no
                                    // name matches, the fail code from above stays, but errCode is
                                    // still replaced.
                                    if (file.Filename.Contains("reference_override")) {
                                        error.failCode = OperationFailCode.ErrorOnLoadRefOverrideConfig;
                                    } else if (file.Filename.Contains("reference")) {
                                        error.failCode = OperationFailCode.ErrorOnLoadReferenceConfig;
                                    } else if (file.Filename.Contains("super_pack")) {
                                        error.failCode = OperationFailCode.ErrorOnLoadSuperPackConfig;
                                    }
                                    error.errCode = errCodeFromFileState;
                                    // Only the first file with a non-zero state code is reported.
                                    break;
                                }
                            }
                        }
                        // The raw exception text and stack go into the error for logging and
                        // printouts.
                        error.message   = exception.Message;
                        error.printout  = "StackFrames: " + exception.StackTrace;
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
        /// Logs the finish analytics and stops both sequences so no late timeout or callback runs.
        /// Terminate and FinishWithError both call it.
        /// </summary>
        private void TerminateOperation()
        {
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.DCPUpdate);
            if (operationSequence != null) {
                operationSequence.Terminate();
            }
            if (timeoutSequence != null) {
                timeoutSequence.Terminate();
            }
        }

        public override void Terminate()
        {
            base.Terminate();
            TerminateOperation();
        }

        /// <summary>
        /// Modal mode is left even when the operation was terminated, so the UI is never stuck. The
        /// timeout sequence keeps running, but its check sees authenticated set to true.
        /// </summary>
        private void FinishWithSucceed()
        {
            LeaveModalMode();
            if (actionState == ActionState.Terminated) {
                return;
            }

            status.Reset(Status.EXECUTING);
            status.Reset(Status.SOLVING_PROBLEM);
            status.Set(Status.SUCCEEDED);
            // Netflow clears the ongoing operation and starts the next queued one before this
            // operation's own Finish and OnSucceed run.
            Env.netflow.HandleOperationSucceed(this);
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.DCPUpdate);

            Finish();
            OnSucceed.InvokeEvent();
        }

        /// <summary>
        /// Leaves modal mode and stops both sequences, marks the operation FAILED and hands the
        /// error to Netflow before Finish. Any auto-resolve handler Netflow attaches to OnFinish is
        /// therefore in place when Finish runs.
        /// </summary>
        private void FinishWithError()
        {
            LeaveModalMode();
            if (actionState == ActionState.Terminated) {
                return;
            }

            TerminateOperation();
            status.Reset(Status.EXECUTING);
            status.Reset(Status.SOLVING_PROBLEM);
            status.Set(Status.FAILED);
            // With canBeRetried false, Netflow maps OperationTimeout to a Restart dialog rather
            // than Retry.
            error.canBeRetried = false;
            Env.netflow.HandleOperationException(this, error);

            Finish();
        }
    }
}
