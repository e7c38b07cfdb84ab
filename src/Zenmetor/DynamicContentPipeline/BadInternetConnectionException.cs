/*
 * The default error of a failed custom config download.
 */
using System;

namespace Zenmetor.DynamicContentPipeline
{
	public class BadInternetConnectionException : Exception
	{
		public BadInternetConnectionException(string message) : base(message)
		{
		}
	}
}
