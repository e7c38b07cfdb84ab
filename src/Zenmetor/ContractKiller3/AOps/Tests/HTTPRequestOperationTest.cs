/*
 * A Unity integration test that sends one HTTP request, chosen by the operation field, and polls
 * it once per frame until it finishes. It then logs the status code and the response body and
 * marks the test as passed. Init creates the AOps coroutine starter and main-thread callback pump
 * only when none exists yet, and Start runs Init before it launches either coroutine. The POST
 * variant sends JSON bytes with a Content-Type header to a URL that ends with the API key field.
 */
using System;
using System.IO;
using System.Collections;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.AOps.Tests
{
	public class HTTPRequestOperationTest : UnityEngine.MonoBehaviour {
		public Operation operation;
		public string googleTestAPIKey = "YOUR_API_KEY";
		
		public enum Operation {
			GetRequest,
			PostRequest
		}

		void Init()
		{
			if (Zenmetor.AOps.Env.coroutineStarter == null)
			{
				// The callback pump is built on this same starter, so the two are created together
				// or not at all.
				Zenmetor.AOps.Env.coroutineStarter = new Zenmetor.AOps.Coroutines.CoroutineStarter();
				Zenmetor.AOps.Env.callbackPump = new Zenmetor.AOps.MainThreadCallbackPump.CoroutineCallbackPump(Zenmetor.AOps.Env.coroutineStarter);
			}
		}

		void Start () {
			Init();
			switch (operation) {

			case Operation.GetRequest:
			{
				StartCoroutine(GetRequest());
				break;
			}

			case Operation.PostRequest:
			{
				StartCoroutine(PostRequest());
				break;
			}

			default: 
				// Any other enum value fails the test at once, and no request is sent.
				IntegrationTest.Fail(gameObject, "Unhandled operation");
				break;
					
			}
		}

		public IEnumerator GetRequest()
		{
			IFunc<HTTPRequestOperation.Response> func = HTTPRequestOperation.Create("http://google.ru/", "GET", null, null);
			float time = UnityEngine.Time.realtimeSinceStartup;
			// Yielding null resumes the coroutine one frame later, so isFinished is checked once
			// per frame.
			while (!func.isFinished)
			{
				yield return null;
			}

			var response = func.result;
			StreamReader reader  = new StreamReader(response.data);

			var output = reader.ReadToEnd();
			UnityEngine.Debug.LogWarning("HTTP Response: " + output);
			UnityEngine.Debug.LogWarning("HTTP Code: " + (int)func.result.status);

			IntegrationTest.Pass(gameObject);
		}

		public IEnumerator PostRequest()
		{
			var header = System.Text.Encoding.ASCII.GetBytes("{\"longUrl\": \"http://www.google.com/\"}");
			var headerParameters = new []{"Content-Type: application/json"};

			IFunc<HTTPRequestOperation.Response> func = HTTPRequestOperation.Create("https://www.googleapis.com/urlshortener/v1/url?key=" + googleTestAPIKey, "POST", header, headerParameters);
			float time = UnityEngine.Time.realtimeSinceStartup;
			while (!func.isFinished)
			{
				yield return null;
			}

			// A failed request is logged and rethrown, so IntegrationTest.Pass is never reached in
			// that case.
			if (func.exception != null)
			{
				UnityEngine.Debug.LogError("Exception: " + func.exception);
				throw func.exception;
			}

			UnityEngine.Debug.LogWarning("HTTP Code: " + func.result.status);
			StreamReader reader  = new StreamReader(func.result.data);
			var output = reader.ReadToEnd();
			UnityEngine.Debug.LogWarning("HTTP Response: " + output);

			IntegrationTest.Pass(gameObject);
		}
	}
}
