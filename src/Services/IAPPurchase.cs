/*
 * Runs one in-app purchase as a network operation with a time limit. Start builds a timeout
 * sequence that calls AttemptOperation, waits the configured IAPPurchase timeout in real time, and
 * then fails the operation if it is still in the Started state. AttemptOperation waits for a
 * connection, opens the IAP service, waits until it reports OPENED, and then buys the product.
 * Purchase, cancel, parental-control denial and transaction failure all end in FinishWithSucceed,
 * which picks the event to raise. An open error or the timeout ends in FinishWithError. Both
 * finish paths call EndIAPs and Finish.
 */
using System;
using System.Linq;
using Services;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class IAPPurchase : Operation
    {
        /// <summary>
        /// The store's transaction-failure callback compares its error code against this value. A
        /// match is reported as a parental-control denial instead of a transaction failure.
        /// </summary>
        private const int ParentalControlErrorCode = 4;

        /// <summary>
        /// Clear rebuilds this on every Start, so a retry never carries a failCode, errCode or
        /// message over from an earlier run. It is only handed to netflow by FinishWithError.
        /// </summary>
        private OperationError error;
        /// <summary>
        /// This sequence is rebuilt on each AttemptOperation. TerminateOperation and
        /// FinishWithError stop it so that a waiting trigger cannot go on to buy after the
        /// operation has ended.
        /// </summary>
        private GameAction operationSequence;

        private IAPRef iap;

        /// <summary>
        /// Holds the store error code of the last failed transaction. It is written before
        /// FinishWithSucceed runs so that the OnTransactionFailed listeners receive it.
        /// </summary>
        private int iapErrorCode;

        /// <summary>
        /// Selects which event FinishWithSucceed raises. All four results set the SUCCEEDED status,
        /// even cancel and transaction failure, so callers tell the outcomes apart by the event and
        /// not by the status.
        /// </summary>
        enum SuccessResult
        {
            Purchased,
            Canceled,
            DeniedByParentalControl,
            TransactionFailed
        }

        /// <summary>
        /// Receives the newest validation command for this product that is still pending or waiting
        /// for a response. It is raised just before the Purchased result, and only when such a
        /// command exists.
        /// </summary>
        public System.Action<Cmd> OnValidationQueued;
        public System.Action OnCanceled;        
        public System.Action<int> OnTransactionFailed;
        public System.Action OnDeniedByParentalControl;        
        
        private GameAction timeoutSequence;

        public IAPPurchase( IAPRef iap )
        {
            this.iap = iap;
        }

        public override string GetPrintout()
        {
            return base.GetPrintout() + " | ProductID: " + iap.Get_product_id();
        }

        public override string GetDebugInfo()
        {
            return "IAPPurchase:" + iap.Get_product_id();
        }

        /// <summary>
        /// Clear must run after base.Start and before the sequences are built, because the timeout
        /// and failure callbacks write into the new error object.
        /// </summary>
        public override void Start()
        {
            NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.IAPPurchase);
            base.Start();
            Clear();
            status.Set(Operation.Status.EXECUTING);

            // The timeout is read from netflow when this sequence is built. A timeout value that
            // changes later only takes effect on the next Start or Retry.
            timeoutSequence = new ActionSequence(
                new ActionCall(
                    delegate()
                    {
                        AttemptOperation();
                    }
                ),
                new ActionDelayRealtimeSec( Env.netflow.GetOperationTimeout(OperationCode.IAPPurchase) ),
                new ActionCall(
                    delegate()
                    {
                        // Once the operation has left the Started state, a late timeout does
                        // nothing here. This check is what keeps a purchase that already finished
                        // from also being failed.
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
            this.error = new OperationError() {oppCode = OperationCode.IAPPurchase};
        }

        /// <summary>
        /// Start rebuilds the error object and both sequences, so a retry begins the whole purchase
        /// flow again from the connection wait.
        /// </summary>
        public override void Retry()
        {
            base.Retry();
            Start();
        }

        private void AttemptOperation()
        {
            operationSequence = new ActionSequence(
                new ActionTrigger(
                    delegate
                    {     
                        return Env.telbeto.IsConnectionEstablished();
                    }
                ),
                new ActionCall(
                    delegate()
                    {     
                        // The success callback is empty, so progress depends on the next trigger,
                        // which polls iapsState until it becomes OPENED. If BeginIAPs reports an
                        // error, the operation fails and the sequences are stopped.
                        Env.iaps.BeginIAPs(
                            OnSuccess: delegate()
                            {
                            },
                            OnError: delegate () 
                            {
                                error.failCode = OperationFailCode.IAPProductsValidationFail;
                                FinishWithError();
                            }
                        );
                    }
                ),
                new ActionTrigger(
                    delegate
                    {     
                        return Env.iaps.iapsState == IAPs.IAPsState.OPENED; 
                    }
                ),
                new ActionCall(
                    delegate()
                    {
                        Env.iaps.BuyIAP( 
                            iap:            this.iap, 
                            OnPurchased:    delegate() 
                            {
                                // The kind of validation command searched for follows the
                                // service's mode. GSS is checked first, per product, then GVS, and
                                // otherwise Cmd_validateIAP is used. Each search takes the last
                                // matching command in the queue and gives null when none is
                                // pending or in flight.
                                Cmd validationCmd = null;

                                if (Env.iaps.UseGSSValidation( iap ))
                                {
                                    validationCmd = Env.cgs.GetQueue().LastOrDefault(cmd =>          cmd is Cmd_IAPValidateGSS && 
                                                                                                    (cmd as Cmd_IAPValidateGSS).productId == iap.Get_product_id() &&
                                                                                                    (cmd.state == CmdState.PendingForStart || cmd.state == CmdState.SentAndWaitingForResponse)
                                                                                    );
                                }
                                else if (Env.iaps.UseGVSValidation())
                                {
                                    validationCmd = Env.cgs.GetQueue().LastOrDefault(cmd =>          cmd is Cmd_IAPValidateGVS && 
                                                                                                    (cmd as Cmd_IAPValidateGVS).associatedProductId == iap.Get_product_id() &&
                                                                                                    (cmd.state == CmdState.PendingForStart || cmd.state == CmdState.SentAndWaitingForResponse)
                                                                                    );
                                }
                                else
                                {
                                    validationCmd = Env.cgs.GetQueue().LastOrDefault(cmd =>          cmd is Cmd_validateIAP && 
                                                                                                    (cmd as Cmd_validateIAP).associatedProductId == iap.Get_product_id() &&
                                                                                                    (cmd.state == CmdState.PendingForStart || cmd.state == CmdState.SentAndWaitingForResponse)
                                           
                                                                );
                                }

                                // The purchase is reported as Purchased whether or not a
                                // validation command was found. The event is only an extra notice
                                // that validation is still outstanding.
                                if (validationCmd != null) 
                                {
                                    LangUtils.InvokeEvent( OnValidationQueued, validationCmd );  //If validation is delayed.
                                } 

                                FinishWithSucceed( SuccessResult.Purchased );
                            }, 
                            OnCanceled: delegate ()
                            {
                                FinishWithSucceed( SuccessResult.Canceled );
                            }, 
                            OnTransactionFailed: delegate ( int errCode, string errDesc ) 
                            {
                                iapErrorCode = errCode;

                                if ( errCode == ParentalControlErrorCode )
                                {
                                    FinishWithSucceed( SuccessResult.DeniedByParentalControl );
                                }
                                else
                                {
                                    // The message joins the description and the code, so errDesc
                                    // "Payment declined" with errCode 7 gives "Payment
                                    // declined(errCode 7)". The operation still ends through
                                    // FinishWithSucceed, so the error object is not handed to
                                    // netflow.
                                    error.failCode = OperationFailCode.IAPTransactionFail;
                                    error.message = errDesc + "(errCode " + errCode.ToString() + ")";
                                    FinishWithSucceed( SuccessResult.TransactionFailed );
                                }
                            }
                        );
                    }
                )
            ); 
            operationSequence.Start();
        }

        protected override void Release()
        {     
            base.Release();            
        }     
        
        public override void Terminate()
        {
            base.Terminate();
            TerminateOperation();
        }

        /// <summary>
        /// Both sequences are stopped before finishing as canceled, so neither a waiting trigger
        /// nor the timeout can finish the operation a second time.
        /// </summary>
        private void TerminateOperation()
        {
            if (operationSequence != null) { operationSequence.Terminate(); }
            if (timeoutSequence != null) { timeoutSequence.Terminate(); }
            FinishWithSucceed( SuccessResult.Canceled );
        }

        /// <summary>
        /// Closing counts as a cancel. It goes through the same EndIAPs and SUCCEEDED path and
        /// raises OnCanceled.
        /// </summary>
        public override void Close()
        {
            base.Close();
            FinishWithSucceed( SuccessResult.Canceled );
        }

        /// <summary>
        /// The sequences are not terminated here. After a purchase, only the actionState check in
        /// Start's last callback stops the timeout from also failing the operation.
        /// </summary>
        private void FinishWithSucceed( SuccessResult result )
        {
            Env.iaps.EndIAPs();
            status.Reset(Operation.Status.EXECUTING);
            status.Reset(Operation.Status.SOLVING_PROBLEM);
            status.Set(Operation.Status.SUCCEEDED);
            Env.netflow.HandleOperationSucceed(this);
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.IAPPurchase);
            // Finish runs before the event is raised, so every listener sees an operation that has
            // already finished.
            Finish();

            switch( result )
            {
                case SuccessResult.Purchased:
                    LangUtils.InvokeEvent( OnSucceed ); 
                    break;
                case SuccessResult.Canceled:
                    LangUtils.InvokeEvent( OnCanceled );  
                    break;
                case SuccessResult.DeniedByParentalControl:
                    LangUtils.InvokeEvent( OnDeniedByParentalControl );
                    break;
                case SuccessResult.TransactionFailed:
                    LangUtils.InvokeEvent( OnTransactionFailed, iapErrorCode );
                    break;
            }
        }

        /// <summary>
        /// No event of this class is raised on this path. Failure is reported only through the
        /// FAILED status and netflow's HandleOperationException.
        /// </summary>
        private void FinishWithError()
        {
            Env.iaps.EndIAPs();
            if (operationSequence != null) { operationSequence.Terminate(); }
            if (timeoutSequence != null) { timeoutSequence.Terminate(); }
            status.Reset(Operation.Status.EXECUTING);
            status.Reset(Operation.Status.SOLVING_PROBLEM);
            status.Set(Operation.Status.FAILED);
            // The product id becomes the error's source and is also written to the crash-report
            // breadcrumb as set_operation_error_source_ followed by the id.
            error.source = iap.Get_product_id();
            Env.crittercism.LeaveBreadcrumb( string.Format( "set_operation_error_source_{0}", error.source ) );
            Env.netflow.HandleOperationException(this, error);
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.IAPPurchase);
            Finish();
        }
    }
}
