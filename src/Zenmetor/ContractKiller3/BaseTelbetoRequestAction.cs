using System;
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base for actions whose result comes from a Telbeto response. The start time works as a token
	/// that tells the current request apart from stale ones.
	/// </summary>
	public abstract class BaseTelbetoRequestAction<TResponse> : SuccessableAction where TResponse : AbstractTelbetoResponseMessage
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() : base() {
				SetLoggerName("Telbeto.BaseTelbetoRequestAction");
			}
		}

		protected DateTime _actionStartTime;

		protected BaseTelbetoRequestAction() {}

		public override void Start() {
			base.Start();
			_actionStartTime = Env.serverTime.UtcNow;
		}

		protected abstract bool OnResponseAccepted(TResponse response);


		/// <summary>
		/// A reply whose start time differs from the latest Start belongs to an earlier run and is
		/// ignored.
		/// </summary>
		protected virtual void OnResponseReceived(TResponse response, DateTime requestStartTime) {
			if (_actionStartTime != requestStartTime)   
				return;

			if (this.actionState == ActionState.Terminated) {
			    return;
			}

			if (response.status == TelbetoResponseStatus.SUCCESS) {
				// An exception thrown by the subclass handler is logged and turns the action into
				// a failure, so it cannot escape into the response callback.
				try {
					if (OnResponseAccepted(response)) {
						Success();
					} else {
						Fail();
					}
				}
				catch (Exception e) {
					Crittercism.Crittercism.LogHandledException(e);
					error = e.ToString();
					Fail();
				}
			} else {
				error = response.StatusToString();
				Fail();
			}
		}

		/// <summary>
		/// The value is in seconds, going by the 60.
		/// </summary>
		protected virtual int TIMEOUT
		{
			get { return 60; }
		}
	}
}
