/*
 * Drives one request/response exchange with TelbetoClient. Send validates the request, arms a
 * timeout keyed by a transaction id unique to this instance, registers OnTelbetoResponse for that
 * id and passes the request to the client. Whichever event comes first while the message is
 * incomplete sets the final state and response fields and calls CompleteRequest, which unregisters
 * the id. That event is a matching reply, the timer, Cancel or a failed send. Later replies, timer
 * firings and cancels are ignored until the message is sent again. Every state change happens
 * under _mutex, and subclass callbacks also run while it is held.
 */
using System;

namespace zenmetor.Telbeto
{
	public class TelbetoMessage<Request, Response> where Request : AbstractTelbetoMessage where Response : AbstractTelbetoResponseMessage, new()
	{
		/// <summary>
		/// The constructor assigns this, so Send() with no argument waits 7.5 seconds unless
		/// timeout has been changed.
		/// </summary>
		protected const float DEFAULT_TIMEOUT = 7.5f;

		/// <summary>
		/// The document message subclasses pass this to Send in their single-argument overloads, in
		/// place of the 7.5 second default.
		/// </summary>
		public const float DEFAULT_DOCUMENT_TIMEOUT = 35f;

		protected Request _request;

		public Response response;

		/// <summary>
		/// Starts at NOT_STARTED, the enum's default value. It is WAITING while a reply is
		/// outstanding, then becomes DONE or ERROR.
		/// </summary>
		protected TelbetoMessage<Request, Response>.State _state;

		/// <summary>
		/// Zero disables the timer entirely, so Send then waits for a reply with no time limit.
		/// </summary>
		public float timeout;

		/// <summary>
		/// A fresh GUID string for each instance. It keys the timer and the message registration,
		/// and it is copied into the request's passthrough so that replies can be matched. Resends
		/// reuse it.
		/// </summary>
		protected string transaction;

		protected object _mutex;

		public Request request
		{
			get
			{
				return this._request;
			}
			// Stamps the transaction onto each newly assigned request, so a request built
			// elsewhere still carries this message's id. A null request is stored without
			// stamping.
			set
			{
				this._request = value;
				if (this._request != null)
				{
					this._request.passthrough = this.transaction;
				}
			}
		}

		public bool succeeded
		{
			get
			{
				return this._state == TelbetoMessage<Request, Response>.State.DONE;
			}
		}

		public bool failed
		{
			get
			{
				return this._state == TelbetoMessage<Request, Response>.State.ERROR;
			}
		}

		public bool complete
		{
			get
			{
				return this._state == TelbetoMessage<Request, Response>.State.DONE || this._state == TelbetoMessage<Request, Response>.State.ERROR;
			}
		}

		/// <summary>
		/// True for NOT_STARTED, DONE and ERROR, that is, whenever no reply is outstanding.
		/// </summary>
		public bool ready
		{
			get
			{
				return this._state != TelbetoMessage<Request, Response>.State.WAITING;
			}
		}

		/// <summary>
		/// The transaction must be set before the request setter runs; the this() chain in the
		/// other constructor ensures that order.
		/// </summary>
		public TelbetoMessage()
		{
			this.transaction = Guid.NewGuid().ToString();
			this.timeout = DEFAULT_TIMEOUT;
			this._mutex = new object();
			this.response = Activator.CreateInstance<Response>();
		}

		public TelbetoMessage(Request req) : this()
		{
			this.request = req;
			this.response = Activator.CreateInstance<Response>();
		}

		/// <summary>
		/// This is the timer callback. If a reply, a cancel or a send error has already completed
		/// the message, it does nothing; otherwise it fails the message with TIMEOUT and
		/// HOLD_AND_RESEND.
		/// </summary>
		private void CheckTimer()
		{
			lock (this._mutex)
			{
				if (!this.complete)
				{
					// The response can be null after a reply with a mismatched passthrough, so it
					// is recreated before its fields are written.
					if (this.response == null)
					{
						this.response = Activator.CreateInstance<Response>();
					}
					this._state = TelbetoMessage<Request, Response>.State.ERROR;
					this.response.status = TelbetoResponseStatus.FAILURE;
					this.response.errorType = ErrorType.TIMEOUT;
					this.response.description = "A response was not received for the request within the specified timeout period.";
					this.response.action = ErrorAction.HOLD_AND_RESEND;
					this.CompleteRequest();
				}
			}
		}

		public void Resend()
		{
			this.Send();
		}

		/// <summary>
		/// The timeout is stored, so later Send() or Resend() calls keep using it.
		/// </summary>
		public void Send(float timeout)
		{
			this.timeout = timeout;
			this.Send();
		}

		public void Send()
		{
			lock (this._mutex)
			{
				TelbetoClient.Instance.LogMessage("Sending " + this.request.ToString(), LogLevel.LOG_LEVEL_INFO, 0);
				if (this.ValidateRequest())
				{
					// The timer is armed on every valid call, even when a reply is already
					// outstanding.
					if (this.timeout != 0f)
					{
						TelbetoClient.Instance.SetTimeout(new TelbetoClient.TimeoutCallback(this.CheckTimer), this.timeout, this.transaction);
					}
					// While WAITING, a repeat call only re-arms the timer; it neither re-registers
					// nor resends. After DONE or ERROR, the same transaction is registered and
					// sent again.
					if (this._state != TelbetoMessage<Request, Response>.State.WAITING)
					{
						TelbetoClient.Instance.RegisterForMessage(this.transaction, new TelbetoClient.OnMessageDelegate(this.OnTelbetoResponse));
						this._state = TelbetoMessage<Request, Response>.State.WAITING;
						// A false return means the client did not send the request. The message
						// then fails at once with SEND_ERROR and FIX_AND_RESEND, and the callback
						// runs before Send returns.
						if (!TelbetoClient.Instance.Send(this.request))
						{
							TelbetoClient.Instance.LogMessage("TelbetoMessage: Error attempting to send out a request (such that the request never actually sent)", LogLevel.LOG_LEVEL_ERROR, 0);
							this._state = TelbetoMessage<Request, Response>.State.ERROR;
							if (this.response == null)
							{
								this.response = Activator.CreateInstance<Response>();
							}
							this.response.status = TelbetoResponseStatus.FAILURE;
							this.response.errorType = ErrorType.SEND_ERROR;
							this.response.description = "Error attempting to send out a request (such that the request never actually sent)";
							this.response.action = ErrorAction.FIX_AND_RESEND;
							this.CompleteRequest();
						}
					}
				}
				else
				{
					// A validation failure skips the timer, the registration and the client send
					// entirely; the message fails with INVALID_PARAMETERS and completes
					// synchronously.
					TelbetoClient.Instance.LogMessage("The value of a parameter in the request was not within an expected range, or was null where a value was needed.", LogLevel.LOG_LEVEL_ERROR, 0);
					this._state = TelbetoMessage<Request, Response>.State.ERROR;
					if (this.response == null)
					{
						this.response = Activator.CreateInstance<Response>();
					}
					this.response.status = TelbetoResponseStatus.FAILURE;
					this.response.errorType = ErrorType.INVALID_PARAMETERS;
					this.response.description = "The value of a parameter in the request was not within an expected range, or was null where a value was needed.";
					this.response.action = ErrorAction.FIX_AND_RESEND;
					this.CompleteRequest();
				}
			}
		}

		/// <summary>
		/// Every completion path reaches this while _mutex is held. Overrides call this base first,
		/// so the registration is already gone when their callback runs.
		/// </summary>
		protected virtual void CompleteRequest()
		{
			TelbetoClient.Instance.UnregisterFromMessage(this.transaction);
			TelbetoClient.Instance.LogMessage("TelbetoMessage: Completed request", LogLevel.LOG_LEVEL_DEBUG, 0);
		}

		/// <summary>
		/// Logs even when the message has already completed. Only an incomplete message is failed
		/// with CANCELLED, and that includes one that was never sent.
		/// </summary>
		public void Cancel()
		{
			TelbetoClient.Instance.LogMessage("Request cancelled.", LogLevel.LOG_LEVEL_INFO, 0);
			lock (this._mutex)
			{
				if (!this.complete)
				{
					if (this.response == null)
					{
						this.response = Activator.CreateInstance<Response>();
					}
					this._state = TelbetoMessage<Request, Response>.State.ERROR;
					this.response.status = TelbetoResponseStatus.FAILURE;
					this.response.errorType = ErrorType.CANCELLED;
					this.response.description = "The request was cancelled via the Cancel method prior to receiving a response.";
					this.response.action = ErrorAction.HOLD_AND_RESEND;
					this.CompleteRequest();
				}
			}
		}

		protected virtual bool ValidateRequest()
		{
			return true;
		}

		/// <summary>
		/// Registered for this transaction in Send; o is cast straight to Response.
		/// </summary>
		protected void OnTelbetoResponse(object o)
		{
			lock (this._mutex)
			{
				if (!this.complete)
				{
					this.response = (Response)o;
					// A mismatched passthrough discards the reply and leaves the state as WAITING,
					// so the timer or a later matching reply still decides the outcome.
					if (this.transaction != this.response.passthrough)
					{
						TelbetoClient.Instance.LogMessage("Received Response - passthrough doesn't match: " + this.response.ToString(), LogLevel.LOG_LEVEL_WARN, 0);
						this.response = null;
					}
					else
					{
						TelbetoClient.Instance.LogMessage("Received " + this.response.ToString(), LogLevel.LOG_LEVEL_INFO, 0);
						// Any status other than SUCCESS, FAILURE for example, ends in ERROR, with
						// the reply's fields kept as received.
						if (this.response.status == TelbetoResponseStatus.SUCCESS)
						{
							this._state = TelbetoMessage<Request, Response>.State.DONE;
						}
						else
						{
							this._state = TelbetoMessage<Request, Response>.State.ERROR;
						}
						this.CompleteRequest();
					}
				}
			}
		}

		/// <summary>
		/// Produces output such as transaction=&lt;id&gt;, _state=WAITING, request=...,
		/// response=null, printing null for a missing request or response.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"transaction=",
				this.transaction,
				", _state=",
				this._state,
				", ",
				"request=",
				(this.request != null) ? this.request.ToString() : "null",
				", ",
				"response=",
				(this.response != null) ? this.response.ToString() : "null"
			});
		}

		protected enum State
		{
			NOT_STARTED,
			WAITING,
			DONE,
			ERROR
		}
	}
}
