using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace Zenmetor.AOps
{
    /// <summary>
    /// An HTTP request as an operation: it is sent when made and finishes on the main thread (through
    /// Env.callbackPump) with the status and the body, or with the exception the request ended in.
    /// </summary>
    public class HTTPRequestOperation : OperationBase.FuncBase<HTTPRequestOperation.Response>
    {
        private static readonly HttpClient _client = new HttpClient();

        public class Response
        {
            public HttpStatusCode status;
            public Stream data;
        }

        /// <summary>
        /// Each header is one "Name: value" line; body may be null for a request without one.
        /// </summary>
        public static IFunc<Response> Create(string url, string method, byte[] body, string[] headers)
        {
            return new HTTPRequestOperation(url, method, body, headers);
        }

        private HTTPRequestOperation(string url, string method, byte[] body, string[] headers)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
            }
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    int colon = header.IndexOf(':');
                    string name = header.Substring(0, colon).Trim();
                    string value = header.Substring(colon + 1).Trim();
                    if (!request.Headers.TryAddWithoutValidation(name, value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(name);
                        request.Content.Headers.TryAddWithoutValidation(name, value);
                    }
                }
            }

            _client.SendAsync(request).ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    Exception error = task.IsFaulted ? task.Exception.GetBaseException() : new OperationCanceledException();
                    Env.callbackPump.CallOnMainThread(() => FinishWithException(error));
                    return;
                }
                var response = new Response();
                response.status = task.Result.StatusCode;
                response.data = new MemoryStream(task.Result.Content.ReadAsByteArrayAsync().Result);
                Env.callbackPump.CallOnMainThread(() => FinishWithResult(response));
            });
        }
    }
}
