/*
 * Runs one game-server command as a retryable operation. Start clears the counters, arms a
 * realtime timeout sequence and launches a send sequence. That sequence waits for a connection,
 * sends or resends the command, then waits for it to report a response or a failure.
 * OnFailSendOperation classifies a failure by the response's description text and error type, then
 * either schedules another send through AttemptSend or ends the operation. Every ending goes
 * through FinishWithSuccess or FinishWithError, which update the shared status flags, report to
 * Env.netflow and raise events; _useResendOnStart and the attempt counters carry state between
 * these steps.
 */
namespace Services
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	using zenmetor.Telbeto;
	using NetworkAnalytics;
	using Event = NetworkAnalytics.Event;
	using GameServer = Zenmetor.ContractKiller3.Game.Server;


	/// <summary>
	/// It represents action of making request to CGS server
	/// </summary>
	public class ServerRequest : Operation
	{
		/// <summary>
		/// Caps on sends: the total across all failure branches, the delayed resends after a
		/// waiting duplicate, and the immediate resends after a server timeout.
		/// </summary>
		const int MAX_TOTAL_SEND_ATTEMPTS = 5;
		const int MAX_DUP_WAITING_SEND_ATTEMPTS = 2;
		const int MAX_TIMEOUT_SEND_ATTEMPTS = 2;
		
		/// <summary>
		/// Raised just before OnSucceed, and only when success is reported with needTryLater set,
		/// which happens in the IAP validation 503 case.
		/// </summary>
		public Action OnSucceedWithReSendLater;
		
		/// <summary>
		/// When true, the first send after Start uses ReSend instead of Send. The timeout and most
		/// failures set it, and Clear does not reset it, so it carries over into Retry.
		/// </summary>
		bool _useResendOnStart = false;
		
		/// <summary>
		/// Becomes true only once the connection trigger has passed and SendOperation runs; the
		/// timeout uses it to choose between an authentication and an operation timeout.
		/// </summary>
		bool _authenticated = false;
		
		GameAction _timeoutSequence;
		GameAction _operationSequence;
		
		GameServer.Cmd _cgsCmd;
		OperationError _error;
		int _totalSendAttempts = 0;
		int _timeoutSendAttempt = 0;
		int _dupWaitingSendAttempts = 0;
		/// <summary>
		/// Error types of each failed response in arrival order, later prefixed to the error
		/// printout.
		/// </summary>
		List<ErrorType> _issuesChain = new List<ErrorType>();
		public ServerRequest(GameServer.Cmd cgsCmd)
		{
			_cgsCmd = cgsCmd;
		}
		
		public GameServer.Cmd GetCGSRequest ()
		{
			return _cgsCmd;
		}

		public override String GetPrintout ()
		{
			return base.GetPrintout () + " | " + this._cgsCmd.GetPrintout ();
		}

		public override string GetDebugInfo()
		{
			// For example a command type named Cmd_finishDuel gives "finishDuel".
			return _cgsCmd.GetType().Name.Replace("Cmd_", string.Empty);
		}

		public override void Start ()
		{
			Event.Started(Event.Type.ServerRequest);
			
			base.Start ();
			
			// Resets the counters and replaces _error, so each Start or Retry begins with a fresh
			// error marked retriable.
			Clear ();
			
			status.Set(Status.EXECUTING);
			
			
			var send = new ActionCall(() =>
			{
				var statusMessage = _cgsCmd.GetStatusMessage();
				if(!string.IsNullOrEmpty(statusMessage))
					EnterModalMode(statusMessage);
				AttemptSend();
			});
			var onTimeout = new ActionCall(() =>
			{
				// The timeout only acts while the operation is still running; once it has finished
				// or been terminated, the delayed call does nothing.
				if ( this.actionState == ActionState.Started )
				{
					this._useResendOnStart = true;
					
					this._error.errCode = OperationErrorCode.TIMEOUT;
					this._error.canBeRetried = true;
					
					if(_authenticated)
						this._error.failCode = OperationFailCode.OperationTimeout;
					else
						_error.failCode = OperationFailCode.AuthenticationTimeout;
						
					FinishWithError();
				}
			});
			
			// The wait is the larger of the configured operation timeout and the command's own
			// timeout: 10 and 15.5 give 15.5 real-time seconds, counted from when the first send
			// starts.
			int  o_timeout = Env.netflow.GetOperationTimeout(OperationCode.ServerRequest);
			float r_timeout = _cgsCmd.TimeOut();
			_timeoutSequence = new ActionSequence(send, new ActionDelayRealtimeSec(Mathf.Max(o_timeout, r_timeout)), onTimeout);
			_timeoutSequence.Start();
		}
		
		public override void Retry()
		{
			base.Retry();
			
			// Reconnects before restarting. Start's Clear resets the counters, but
			// _useResendOnStart stays, so a retry after a timeout or failure resends the existing
			// message.
			Env.telbeto.ReConnect();
			Start();
		}

		public override void Terminate ()
		{
			base.Terminate ();
			
			TerminateOperation();
		}

		protected override void Release ()
		{
		base.Release ();
		}

		public override void Close ()
		{
			base.Close ();
			
			Env.cgs.RemoveFromQueue(_cgsCmd);
			FinishWithSuccess(false);
		}

		void AttemptSend ()
		{
			AttemptSend(false);
		}
		
		void AttemptSend (bool forceUsingSend)
		{
		// Only one send sequence may run at a time, so a pending one is stopped before a new one
		// replaces it.
		if ( this._operationSequence != null )
		{
			this._operationSequence.Terminate ();
		}
		
		this._authenticated = false;
		
		// Waits for the connection, sends, waits until the command state is Failed or
		// ReceivedResponse, then branches on which of the two it reached.
		this._operationSequence = new ActionSequence (new ActionTrigger(Env.telbeto.IsConnectionEstablished), new ActionCall(() => SendOperation(forceUsingSend)),
						new ActionTrigger(() => this._cgsCmd.state == GameServer.CmdState.Failed || this._cgsCmd.state == GameServer.CmdState.ReceivedResponse), 
						new ActionConditional (() => this._cgsCmd.state == GameServer.CmdState.ReceivedResponse, 
							new ActionCall (this.OnSuccessSendOperation),
							new ActionCall (this.OnFailSendOperation)));
		
		this._operationSequence.Start ();
		}
		
		void SendOperation ( bool forceUsingSend )
		{
		this._authenticated = true;
		
		this._totalSendAttempts++;
		// Send is used when forced, when no message has been built yet, or for the first attempt
		// of a Start not flagged for resend; any other attempt uses ReSend. After a fresh Start,
		// attempt 1 sends, and after a TIMEOUT failure attempt 2 resends.
		if( forceUsingSend || this._cgsCmd.telbetoCGSMessage == null || (this._totalSendAttempts == 1 && !this._useResendOnStart) )
			this._cgsCmd.Send ();
		else
			this._cgsCmd.ReSend ();
		}

		void OnSuccessSendOperation()
		{
			this._useResendOnStart = false;

			if (this._cgsCmd != null)
			{
				this._cgsCmd.Succeed ();

				//finish first, send analytics and dispatch events second
				this.FinishWithSuccess(false); 

				Env.netflow.ReceivedResponse(_cgsCmd.GetResponse() as GameServer.BaseResponse);
			}
		}

		void OnFailSendOperation()
		{
			// Set first so that a Retry after this failure resends, unless a branch below clears
			// it.
			this._useResendOnStart = true;
			
			if ( this._cgsCmd != null )
			{
				this._cgsCmd.Failed ();
			}

			// Reads telbetoCGSMessage without a null check, so a failure is expected to always carry
			// a response.
			CustomGameServerMessageResponse response = _cgsCmd.telbetoCGSMessage.response;

			this._error.telbetoErrCode = this._cgsCmd.telbetoCGSMessage.response.errorType;
			this._error.message = this._cgsCmd.telbetoCGSMessage.response.description;
			this._issuesChain.Add(this._error.telbetoErrCode);
			
			// Checked before any branch, after SendOperation has raised the counter: with the cap
			// at five, a failure of the sixth send is the first to stop here, and it ends as
			// non-retriable.
			if ( this._totalSendAttempts > MAX_TOTAL_SEND_ATTEMPTS )
			{
				this._error.canBeRetried = false;
				FinishWithError();
				return;
			}

			// Branches are tested in order and the first match wins; these text checks must stay
			// above the generic "CGS_FAILURE: " branch, which would otherwise catch them.
			if (response.description.Contains("CGS_FAILURE: Invalid version") || response.description.Contains("Invalid CMRS address") || response.description.Contains("Invalid CMRS destination"))
			{
				_useResendOnStart = false;
				
				_error.canBeRetried = true;
				_error.failCode = OperationFailCode.ServerChangedVersion;
				_error.errCode = OperationErrorCode.INVALID_VERSION;
				
				FinishWithError();
			}
			else if (response.description.Contains("CGS_FAILURE: player is Banned"))
			{
				_useResendOnStart = false;
				
				_error.canBeRetried = false;
				_error.failCode = OperationFailCode.PlayerIsBanned;
				_error.errCode = OperationErrorCode.BANNED;
				
				FinishWithError();
			}
			else if (response.description.Contains("CGS_FAILURE: SERVER_UNDER_MAINTENANCE"))
			{
				_useResendOnStart = false;
				
				_error.canBeRetried = false;
				_error.failCode = OperationFailCode.ServerMaintenance;
				_error.errCode = OperationErrorCode.MAINTENANCE;
				// Replaces the server text with a localized maintenance message.
				_error.message = Zenmetor.Localization.Strings.GetParticularString("System message", "Server Maintenance is being held. Please, try again later");
				
				FinishWithError();
			}
			else if (_cgsCmd is GameServer.Cmd_validateIAP  || _cgsCmd is GameServer.Cmd_IAPValidateGVS || _cgsCmd is GameServer.Cmd_IAPValidateGSS)
			{
				if(response.description.Contains("Failed to verify receipt through Apple, caused by Server returned HTTP response code: 503")) //will use Congrats screen instead of Fail screen
				{
					this.FinishWithSuccess(true);
					return;
				}
				
				// De-duplication error - communicate success back but without the post-validate work item
				if ( this._error.telbetoErrCode == ErrorType.IAP_ALREADY_CONSUMED || 
				     this._error.telbetoErrCode == ErrorType.ALREADY_CONSUMED )
				{
					FinishWithSuccess(false);
					return;
				}
				
				// for IAP we have to try later because transaction might be already done on iTunes side
				_useResendOnStart = false;
				
				// Ends retriable with the reject code, which FinishWithError keeps instead of
				// remapping it to a validation failure.
				_error.canBeRetried = true;
				_error.failCode = OperationFailCode.IAPPurchaseValidationReject;
				
				FinishWithError();
			}
			else if (response.errorType == ErrorType.RETIRE_PLAYER_ERROR)
			{
				_useResendOnStart = false;
				_error.canBeRetried = true;
				// After the configured delay, sends again with a forced Send rather than a ReSend;
				// the attempt still counts toward the total cap.
				_operationSequence = new ActionSequence(new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.RequestRetrivePlayerError)), new ActionCall(() => this.AttemptSend(true)));
		 		_operationSequence.Start();
			}
			else if( response.description.Contains("CGS_FAILURE: ") )
			{
				_useResendOnStart = false;
				
				_error.canBeRetried = false;
				_error.failCode = OperationFailCode.ServerResponsedFail;
				_error.errCode = OperationErrorCode.CGS_FAILURE;
				
				FinishWithError();
			}
			else if ( this._error.telbetoErrCode == ErrorType.DUPLICATE_TRANSACTION_SUCCESS )
			{
				// CGS has response to this command but Client hasn't it
				// Action depends on command flow
				_useResendOnStart = false;

				// The server already processed the command but its answer was lost. A Directive is
				// treated as done, a Question is sent again with a fresh Send, and an Exchange
				// fails without retry.
				switch (_cgsCmd.flow)
				{
					case GameServer.CmdFlow.Directive:
						this._cgsCmd.ForceSuccess ();
						this.FinishWithSuccess(false);
						break;
					case GameServer.CmdFlow.Question:
						this.AttemptSend(true);
						break;
					case GameServer.CmdFlow.Exchange:
						this._error.canBeRetried = false;
						this._error.failCode = OperationFailCode.ServerExchangeLost;
						// Marked localized only for finishDuel and finishMission, whose messages
						// below come from the localization table.
						this._error.localizedMessage = this._cgsCmd is GameServer.Cmd_finishDuel || this._cgsCmd is GameServer.Cmd_finishMission;
						
						this._error.message = "Actual CGS answer is unknown";
						if (this._cgsCmd is GameServer.Cmd_finishDuel)
							this._error.message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "DUEL COMPLETED. NEED TO SYNCHRONIZE WITH SERVER");
						else if (this._cgsCmd is GameServer.Cmd_finishMission)
							this._error.message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "MISSION COMPLETED. NEED TO SYNCHRONIZE WITH SERVER");

						FinishWithError ();
							break;
					default:
						// Any other flow value throws.
						throw new Exception("Unhandled state");
				}
			}
			else if ( this._error.telbetoErrCode == ErrorType.CANNOT_PROCESS_REQUEST )
			{
				_useResendOnStart = false;
				
				_error.canBeRetried = false;
				_error.failCode = OperationFailCode.ServerResponsedFail;
				_error.message =  response.description;
				
				FinishWithError ();
			}
			else if ( this._error.telbetoErrCode == ErrorType.DUPLICATE_TRANSACTION_FAILURE )
			{
				_useResendOnStart = false;

				_error.canBeRetried = true;
				_error.failCode = OperationFailCode.ServerResponsedFail;
				_error.message = "Actual CGS answer is unknown";
				FinishWithError();
			}
			else if ( this._error.telbetoErrCode == ErrorType.DUPLICATE_TRANSACTION_WAITING )
			{
				// Allows up to two delayed resends; the counter is raised inside the delayed call,
				// just before sending. On a third WAITING response the count is 2, so the flow
				// switch below sets the error.
				if ( this._dupWaitingSendAttempts < MAX_DUP_WAITING_SEND_ATTEMPTS )
				{
					this._operationSequence = new ActionSequence (
									new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.RequestDuplicate)), 
									new ActionCall (() => { this._dupWaitingSendAttempts++; this.AttemptSend(); }));
					this._operationSequence.Start ();
				}
				else
				{
					// Only Directive keeps _useResendOnStart true, so its retry resends; flows not
					// listed keep the error fields already set.
					switch (_cgsCmd.flow)
					{
						case GameServer.CmdFlow.Directive:
							_error.canBeRetried = true;
							_error.failCode = OperationFailCode.ServerResponseTimeout;
							break;
						case GameServer.CmdFlow.Question:
							_useResendOnStart = false;
							_error.canBeRetried = true;
							_error.failCode = OperationFailCode.ServerResponseTimeout;
							break;
						case GameServer.CmdFlow.Exchange:
							_useResendOnStart = false;
							_error.canBeRetried = true;
							_error.failCode = OperationFailCode.ServerExchangeLost;
							break;
					}

					this.FinishWithError();
				}
			}
			else if ( this._error.telbetoErrCode == ErrorType.TIMEOUT )
			{
				// try to send again with negligible timeout
				// a session is closed down by Telbeto after sending out response if it has triggered by server timeout request
				if ( this._timeoutSendAttempt < MAX_TIMEOUT_SEND_ATTEMPTS )
				{
					this._timeoutSendAttempt++;
					if (!Env.telbeto.IsConnectionEstablished())
					{
						Env.telbeto.ReConnect();
					}

					this.AttemptSend();
				}
				else
				{
					this._error.canBeRetried = false;
					this._error.failCode = OperationFailCode.TelbetoMessageError;
					FinishWithError();
				}
			}
			else // other telbeto err
			{
				this._error.failCode = OperationFailCode.TelbetoMessageError;
				this._error.telbetoErrCode = this._cgsCmd.telbetoCGSMessage.response.errorType;
				this._error.message = this._cgsCmd.telbetoCGSMessage.response.description;
				this.AttemptSend ();
			}
		}
		
		void Clear ()
		{
			_totalSendAttempts = 0;
			_timeoutSendAttempt = 0;
			_dupWaitingSendAttempts = 0;
			
			_authenticated = false;
			_issuesChain.Clear ();
			// The new error defaults to retriable; branches set canBeRetried to false where a
			// retry cannot help.
			_error = new OperationError
			{
				oppCode = OperationCode.ServerRequest,
				canBeRetried = true
			};
		}
		
		void TerminateOperation ()
		{
			// Stops the command, reports the finished event and stops both sequences, so neither
			// the delayed timeout nor a pending send fires afterwards.
			_cgsCmd.Terminate();
			
			Event.Finished( new EventData_ServerRequest( _cgsCmd.GetName() ) );
			
			
			if(_operationSequence != null)
				_operationSequence.Terminate();

			if ( this._timeoutSequence != null )
			{
				this._timeoutSequence.Terminate();
			}
		}
		
		void FinishWithSuccess (bool needTryLater)
		{
			LeaveModalMode();
			
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			
			status.Set(Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);
			
			Event.Finished( new EventData_ServerRequest( _cgsCmd.GetName() ) );
			
			Finish();
			
			if(needTryLater)
				LangUtils.InvokeEvent(OnSucceedWithReSendLater);
			
			LangUtils.InvokeEvent(OnSucceed);
		}
		
		void FinishWithError()
		{
			LeaveModalMode();
            
            // Modal mode is left even when the operation is terminated, but a terminated operation
            // reports nothing further.
            if ( this.actionState == ActionState.Terminated )
            {
                return;
            }
			TerminateOperation();
			
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			
			status.Set(Status.FAILED);
			
			_error.source = _cgsCmd.GetType().Name;
			
			Env.crittercism.LeaveBreadcrumb (string.Format("set_operation_error_source_{0}", _error.source));
			
			// The printout becomes the chain, then the command printout, then any earlier text, as
			// in "ErrChain: TIMEOUT->TIMEOUT | " followed by the command printout.
			_error.printout = _cgsCmd.GetPrintout() + _error.printout;
			if(_issuesChain.Count > 0)
				_error.printout = "ErrChain: " + LangUtils.JoinToString(_issuesChain, i => i.ToString(), "->") + " | " + _error.printout;
			
			// For Cmd_validateIAP, any fail code other than the reject code becomes a validation
			// failure; the other two IAP commands keep theirs.
			if( _cgsCmd is GameServer.Cmd_validateIAP && _error.failCode != OperationFailCode.IAPPurchaseValidationReject) 
			{
				_error.failCode = OperationFailCode.IAPPurchaseValidationFail;
			}
			
			Env.netflow.HandleOperationException(this, _error);
			
			Finish();
		}
	}
}
