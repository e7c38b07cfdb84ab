/*
 * Asks the content pipeline for the server environment and applies the answer. Maintenance, or an
 * obsolete or deprecated client, ends the operation with an error; a normal answer updates the PVP
 * throttle, operation timeouts, retry count and analytics. The remaining error callbacks and the
 * timeout are reported as success, so only those three cases fail the check. Start skips all work
 * while another status check event is in progress.
 */
namespace Services
{
	using System;
	using UnityEngine;

	using NetworkAnalytics;
	using Event = NetworkAnalytics.Event;


	/// <summary>
	/// It represents action of checking server status
	/// </summary>
	public class StatusCheck : Operation
	{
		OperationError error;
		GameAction operationSequence;
		GameAction timeoutSequence;
		
		public StatusCheck()
		{
		}

		public override String GetPrintout()
		{
			return base.GetPrintout();
		}
		
		public override void Start()
		{
			// Another status check is running, so this one reports success at once; FinishWithSkip
			// does not finish the event, leaving the running check's event open.
			if(Event.InProgress(Event.Type.StatusCheck))
			{
				FinishWithSkip();
				return;
			}
			
			Event.Started(Event.Type.StatusCheck);
			
			base.Start();
			
			Clear();
			
			status.Set(Status.EXECUTING);
			
			var attempt = new ActionCall(() =>
			{
				EnterModalMode(string.Empty);
				AttemptOperation();
			});
			var onTimeout = new ActionCall(() =>
			{
				if ( actionState == ActionState.Started)
				{
					error.failCode = OperationFailCode.OperationTimeout;
					if ( this.operationSequence != null )
					{
						this.operationSequence.Terminate();
					}
					FinishWithSucceed();
				}
			});
			// Waits one frame, starts the request, then waits the configured StatusCheck timeout;
			// if still running then, the request sequence is stopped and the check counts as
			// succeeded, with a timeout fail code.
			timeoutSequence = new ActionSequence(new ActionWait1Frame(), attempt, new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.StatusCheck)), onTimeout);
			timeoutSequence.Start();
		}
		
		void Clear()
		{
			error = new OperationError { oppCode = OperationCode.StatusCheck };
		}
		
		public override void Retry ()
		{
			base.Retry ();
			
			Start ();
		}

		void AttemptOperation()
		{
			var getEnvironment = new DCPGetEnvironment(Env.props.GetStartupUrl(), false, (result) =>
			{
				// Maintenance fails the check only when DCPGetEnvironment.CanAvoidMaintenance
				// returns false; otherwise the normal branch runs.
				if(result.maintenanceState.status == DCPGetEnvironment.Result.MaintenanceState.Status.ON && !DCPGetEnvironment.CanAvoidMaintenance())
				{
					Env.gameAnalytics.APP__MAINTENANCE();
					error.failCode = OperationFailCode.ServerMaintenance;
					error.message = Zenmetor.Localization.Strings.GetParticularString("System message", result.maintenanceState.message);
					error.errCode = OperationErrorCode.MAINTENANCE;
					FinishWithError();
				}
				else
				{
					int currentRandomNumber = (int)Zenmetor.ABTesting.ABTesting.parameters["__RandomId"];
					int blockPercentage = GetPVPThrottleBlockingPercentage (result);
					// PVP is locked when the A/B random id is below the blocking percentage: id 30
					// is locked at 50 and not at 25. The CanAvoidMaintenance check below then
					// clears the lock.
					Env.pvpLockedByThrottle = currentRandomNumber < blockPercentage;						
					var debugInfo = String.Format("StatusCheck. Env.pvpLockedByThrottle = {0}, because ABRandomID = {1} and PVPBlockPercentage = {2}", 
					                              Env.pvpLockedByThrottle, currentRandomNumber, blockPercentage);
					// Testers are not an affected group
					if (DCPGetEnvironment.CanAvoidMaintenance())
						Env.pvpLockedByThrottle = false;
					
					// Timeouts from the answer overwrite netflow's value for each listed
					// operation, so later timeout lookups use them.
					if(result.environmentState.timeouts != null)
					foreach(var kv in result.environmentState.timeouts)
					{
						Env.netflow.SetOperationTimeout(kv.Key, kv.Value);
					}
					Env.netflow.SetCMDOperationTimeout(result.environmentState.cmdTimeouts);
					
					// A count of zero keeps the watchdog's current limit.
					if(result.environmentState.maxRetryCount != 0)
					{
						Env.networkWatchdog.SetMaxRetryCount(result.environmentState.maxRetryCount);
					}
                    
                    if (Env.gameAnalytics != null)
                    {
                        Env.gameAnalytics.UpdateAnalyticState(result);
                    }

					Env.rewardEvents.RefreshContent();
					
					FinishWithSucceed();
				}
			}, () =>
			{
				// Obsolete and deprecated clients both fail with INVALID_VERSION and differ only
				// in fail code.
				error.failCode = OperationFailCode.DCPClientObsolete;
				error.errCode = OperationErrorCode.INVALID_VERSION;
				
				FinishWithError();
			}, () =>
			{
				error.failCode = OperationFailCode.DCPClientDeprecated;
				error.errCode = OperationErrorCode.INVALID_VERSION;
				
				FinishWithError();
			}, (OperationErrorCode errCode) =>
			{
				FinishWithSucceed();
			},
			(Exception exception, OperationErrorCode errCode, Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo[] reports) =>
			{
				FinishWithSucceed();
			}, this.operationStatus);
			
			operationSequence = new ActionSequence(getEnvironment);
			operationSequence.Start();
		}

		/// <summary>
		/// Returns 0 when the value is missing or cannot be parsed, logging the parse exception;
		/// "40" gives 40.
		/// </summary>
		static int GetPVPThrottleBlockingPercentage(DCPGetEnvironment.Result result)
		{
			int blockPercentage = 0;
			
			if (result.maintenanceState.pvp_throttle_blocking_percentage != null)
			{
				try 
				{
					blockPercentage = Int32.Parse(result.maintenanceState.pvp_throttle_blocking_percentage);
				} 
				catch (Exception e)
				{
					Zenmetor.Crittercism.Crittercism.LogHandledException(e);
				}
			}
			return blockPercentage;
		}
		
		protected override void Release()
		{
			base.Release();
		}
		
		void TerminateOperation()
		{
			Event.Finished(Event.Type.StatusCheck);

			if ( this.operationSequence != null )
			{
				this.operationSequence.Terminate();
			}
			if ( this.timeoutSequence != null )
			{
				this.timeoutSequence.Terminate();
			}
		}
		
		public override void Terminate()
		{
			base.Terminate();
			
			TerminateOperation();
		}
		
		void FinishWithSkip()
		{
			LeaveModalMode();
			
			if (actionState == ActionState.Terminated)
			{
				return;
			}
			
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			
			status.Set(Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);
			
			Finish();
			
			LangUtils.InvokeEvent(OnSucceed);
		}
		/// <summary>
		/// Unlike FinishWithSkip, this ends the StatusCheck event; both leave modal mode and then
		/// return early once the operation is terminated.
		/// </summary>
		void FinishWithSucceed()
		{
			LeaveModalMode();
			
			if (actionState == ActionState.Terminated)
			{
				return;
			}
			
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			
			status.Set(Status.SUCCEEDED);
			Event.Finished(Event.Type.StatusCheck);
			Env.netflow.HandleOperationSucceed(this);
			
			Finish();
			
			LangUtils.InvokeEvent(OnSucceed);
		}
		
		void FinishWithError()
		{
			LeaveModalMode();
			
			if (actionState == ActionState.Terminated)
			{
				return;
			}
			
			// Stopping both sequences here also ends the StatusCheck event before netflow receives
			// the error.
			TerminateOperation();
			
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			
			status.Set(Status.FAILED);
			Env.netflow.HandleOperationException(this, error);
			
			Finish();
		}
	}
}
