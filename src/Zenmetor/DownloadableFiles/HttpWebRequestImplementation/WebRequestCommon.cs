using System.Net;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation;

/// <summary>
/// What every web request of the package shares: how it is made and set up, and how the
/// response's status is read.
/// </summary>
public static class WebRequestCommon
{
	private const int TIMEOUT_MS = 30 * 1000;

	/// <summary>
	/// Null for an address that is not http or https.
	/// </summary>
	public static HttpWebRequest GetRequest(string url)
	{
		return WebRequest.Create(url) as HttpWebRequest;
	}

	public static void ConfigureRequest(HttpWebRequest request, string method)
	{
		request.Method = method;
		request.Timeout = TIMEOUT_MS;
		request.ReadWriteTimeout = TIMEOUT_MS;
		request.AutomaticDecompression = DecompressionMethods.GZip;
	}

	/// <summary>
	/// The headers of a successful response; any other status means the file is not there.
	/// </summary>
	public static WebHeaderCollection HandleHeaderWebResponse(HttpWebResponse response)
	{
		if (response.StatusCode != HttpStatusCode.OK)
		{
			throw new FileNotAvailableException();
		}
		return response.Headers;
	}
}
