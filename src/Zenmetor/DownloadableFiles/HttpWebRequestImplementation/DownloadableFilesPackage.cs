/*
 * Downloads a URL on a background thread into a stream the caller supplies and reports the outcome
 * through a callback. It also wraps a file-availability check as an operation whose listeners run
 * on the main thread. WebRequestDownload reads the response in chunks and writes them while
 * holding a lock on the target stream. Cancel takes that same lock, so a cancel lands between
 * writes; the download thread then sees the finished flag, cleans up and stops.
 * WebRequestFileCheck gets its check from a factory and turns the check's status, size and ETag
 * into a FileCheckResult. It treats a null listener delegate as its finished state.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Zenmetor.AOps;
using Zenmetor.AOps.MainThreadCallbackPump;
using Zenmetor.DownloadableFiles;
using Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation
{
	public class WebRequestDownload : IWebRequestDownload
	{
		/// <summary>
		/// Each Read asks for up to 64 * 1024 = 65,536 bytes.
		/// </summary>
		private const int BUFFER_SIZE = 64 * 1024;

		private readonly string _url;

		private Action<IWebRequestDownload> _onFinish;

		private HttpWebRequest _request;
		private HttpWebResponse _response;
		private Stream _responseStream;

		/// <summary>
		/// Volatile because CallOnFinish can set it from the thread that calls Cancel while the
		/// download thread reads it on every chunk.
		/// </summary>
		private volatile bool _isFinished;

		/// <summary>
		/// The download starts at once on its own thread. writeTo is also the lock object for
		/// Cancel and the write loop, so it must not be null.
		/// </summary>
		public WebRequestDownload(string url, Stream writeTo, Action<IWebRequestDownload> onWebRequestDownloadFinish)
		{
			_url = url;
			downloadedData = writeTo;
			_onFinish = onWebRequestDownloadFinish;
			bytesRead = 0;

			var thread = new Thread(DownloadThreadRoutine)
			{
				IsBackground = true
			};

			thread.Start();
		}

		private void DownloadThreadRoutine()
		{
			headers = null;
			exception = null;
			// If a cancel has already finished the download, no request is made and no second
			// callback follows.
			if(!_isFinished)
			{
				try
				{
					_request = WebRequestCommon.GetRequest(_url);
					if(_request != null)
					{
						WebRequestCommon.ConfigureRequest(_request, "GET");

						try
						{
							_response = _request.GetResponse() as HttpWebResponse;
						}
						catch(WebException e)
						{
							// ProtocolError means the server answered with an error status, such
							// as 404, which is reported as FileNotAvailableException. Other
							// failures, such as timeouts, are rethrown unchanged.
							if(e.Status == WebExceptionStatus.ProtocolError)
							    throw new FileNotAvailableException();

							throw;
						}

						if(_response != null)
						{
							headers = WebRequestCommon.HandleHeaderWebResponse(_response);
							if(headers != null)
							{
								// Convert.ToInt64 turns a missing header (null) into 0, which
								// turns off the short-download check below. A non-numeric value
								// throws and ends up in Fail.
								size = Convert.ToInt64(headers[HttpResponseHeader.ContentLength]);

								_responseStream = _response.GetResponseStream();
								if(_responseStream == null)
								{
									throw new NullReferenceException("GetResponseStream returned null");
								}

								var buffer = new byte[BUFFER_SIZE];

								int currentBytesRead;
								do
								{
									// Read returns 0 at end of stream. That last empty read still
									// goes through the lock, so a cancel that arrives late is
									// still noticed.
									currentBytesRead = _responseStream.Read(buffer, 0, BUFFER_SIZE);

									lock(downloadedData)
									{
										if(!_isFinished)
										{
											bytesRead += currentBytesRead;
											downloadedData.Write(buffer, 0, currentBytesRead);
										}
										else
										{
											// Cancelled: Fail has already reported, so this only
											// releases the connection and returns without calling
											// Success.
											CleanUp();
											return;
										}
									}
								}
								while(currentBytesRead > 0);

								// Applies only when the header gave a positive length. For
								// example, 800 bytes read against an expected 1000 fails; more
								// bytes than expected are not treated as an error.
								if(size != null && (size > 0 && bytesRead < size))
								{
									throw new Exception(string.Format("Downloaded size was less when expected, downloaded {0}, expected {1}", bytesRead, size));
								}

								// Rewinds so the consumer reads from the start; this needs a
								// seekable stream.
								downloadedData.Seek(0, SeekOrigin.Begin);
							}
							else
							{
								throw new NullReferenceException("Headers should not be null");
							}
						}
						else
						{
							throw new NullReferenceException("Response should not be null");
						}
					}
					else
					{
						throw new NullReferenceException("Request should not be null");
					}

					// Cleanup runs before the callback, so the connection is released before the
					// listener runs.
					CleanUp();
					Success();
				}
				catch(Exception e)
				{
					CleanUp();
					Fail(e);
				}
			}
		}

		private void Fail(Exception failException)
		{
			// Fail and Success both skip reporting once the download is finished, so an outcome
			// that arrives after a cancel is dropped.
			if(!isFinished)
			{
				exception = failException;

				CallOnFinish();
			}
		}

		private void Success()
		{
			if(!isFinished)
			{
				CallOnFinish();
			}
		}

		/// <summary>
		/// Runs on every exit path, including failures where only some of the three objects were
		/// created, hence the null checks.
		/// </summary>
		private void CleanUp()
		{
			if(_request != null)
			{
				_request.Abort();
			}
			if(_responseStream != null)
			{
				_responseStream.Close();
				_responseStream.Dispose();
			}
			if(_response != null)
			{
				_response.Close();
			}
		}

		public bool isFinished
		{
			get { return _isFinished; }
		}

		/// <summary>
		/// The flag is set before the listener runs, so the listener already sees isFinished as
		/// true.
		/// </summary>
		private void CallOnFinish()
		{
			_isFinished = true;

			if(_onFinish != null)
			{
				_onFinish(this);
				_onFinish = null;
			}
		}

		public WebHeaderCollection headers { get; set; }

		public long? size { get; set; }

		public long bytesRead { get; set; }

		public Exception exception { get; set; }

		public void Cancel()
		{
			// Holds the same lock as the write loop, so a cancel never splits a chunk write.
			lock(downloadedData)
			{
				CancelWithException(new OperationCanceledException());
			}
		}

		void CancelWithException(Exception cancelException)
		{
			Fail(cancelException);
		}

		public Stream downloadedData { get; set; }
	}
}

namespace Zenmetor.DownloadableFiles
{
	public class WebRequestFileDownloadLogger : LoggerSingleton<WebRequestFileDownloadLogger>
	{
		public WebRequestFileDownloadLogger()
		{
			SetLoggerName("Package.DownloadableFiles.WebRequestFileDownloadLogger");
		}
	}

	public class WebRequestDownloadResult : IDownloadResult, IDownloadToStreamResult
	{
		public WebRequestDownloadResult(Stream downloadedData, long? size, string eTag)
		{
			this.downloadedData = downloadedData;
			this.size = size;
			this.eTag = eTag;
		}

		public Stream downloadedData { get; set; }
		public long? size { get; set; }
		public string eTag { get; set; }
	}

	public class FileCheckResult : IFileCheckResult
	{
		public FileCheckResult(FileStatus status, long? size, string eTag)
		{
			onlineStatus = status;
			this.size = size;
			this.eTag = eTag;
		}

		public FileStatus onlineStatus { get; set; }
		public long? size { get; set; }
		public string eTag { get; set; }
	}

	public class WebRequestFileCheck : IOperation, IFunc<IFileCheckResult>, IResult<IFileCheckResult>
	{
		private readonly IMainThreadCallbackPump _callbackpump;
		private readonly IWebRequestCheck _webRequestCheck;

		/// <summary>
		/// Starts as an empty delegate rather than null, because isFinished treats null as
		/// finished.
		/// </summary>
		private Action _onFinish = () => { };

		private volatile object _cancelationLock = new object();

		public WebRequestFileCheck(string url, IMainThreadCallbackPump callbackpump, HttpWebRequestImplementation.WebRequestCheckFactory checkFactory)
		{
			_callbackpump = callbackpump;

			// The factory receives OnCheckFinished as the callback for when the check completes.
			_webRequestCheck = checkFactory(url, OnCheckFinished);
		}

		public event Action finished
		{
			// A handler added after finishing runs at once on the caller's thread.
			add 
			{
				if(!isFinished)
				{
					_onFinish += value;
				}
				else
				{
					value();
				}
			}
			remove {	_onFinish -= value; }
		}

		public bool isFinished
		{
			get { return _onFinish == null; }
		}

		public Exception exception { get; private set; }

		/// <summary>
		/// Records the cancellation under the lock only if the check has not already finished.
		/// Listeners then run directly on the caller's thread, not through the pump.
		/// </summary>
		public void Cancel()
		{
			lock(_cancelationLock)
			{
				if(!isFinished)
				{
					_webRequestCheck.Cancel();
					SetResultAndException(null, new OperationCanceledException());
				}
			}

			CallOnFinish();
		}

		public IFileCheckResult result { get; private set; }

		/// <summary>
		/// May run on any thread. It records the result under the lock, leaves an earlier cancel
		/// result untouched, and then queues the listeners on the main thread.
		/// </summary>
		private void OnCheckFinished(IWebRequestCheck checkRequest)
		{
			lock(_cancelationLock)
			{
				if(!isFinished)
				{
					if(checkRequest != null)
					{
						if(checkRequest.exception == null)
						{
							long? size = null;
							string eTag = null;

							// Size and ETag are filled in only for Available; an empty ETag stays
							// null.
							if(checkRequest.status == FileStatus.Available)
							{
								size = checkRequest.size;

								if(!String.IsNullOrEmpty(checkRequest.headers[HttpResponseHeader.ETag]))
								{
									eTag = checkRequest.headers[HttpResponseHeader.ETag];
								}
							}

							SetResultAndException(new FileCheckResult(checkRequest.status, size, eTag), null);
						}
						else
						{
							SetResultAndException(null, checkRequest.exception);
						}
					}
					else
					{
						SetResultAndException(null, new NullReferenceException("Finished web request check can not be null"));
					}
				}
			}

			_callbackpump.CallOnMainThread(CallOnFinish);
		}

		private void SetResultAndException(FileCheckResult fileCheckResult, Exception resultingException)
		{
			result = fileCheckResult;
			exception = resultingException;
		}

		/// <summary>
		/// Copies the delegate and clears the field before invoking it, so listeners already see
		/// isFinished as true and a nested call does nothing.
		/// </summary>
		private void CallOnFinish()
		{
			if(!isFinished)
			{
				Action onFinish = _onFinish;

				_onFinish = null;

				try
				{
					onFinish();
				}
				catch(Exception)
				{
					// Do not allow user code in callbacks fail
				}
			}
		}
	}
}
