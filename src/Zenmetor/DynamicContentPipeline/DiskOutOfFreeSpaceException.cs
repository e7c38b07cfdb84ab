/*
 * An exception carrying only a message, with no other data.
 */
using System;

namespace Zenmetor.DynamicContentPipeline
{
	public class DiskOutOfFreeSpaceException : Exception
	{
		public DiskOutOfFreeSpaceException(string message) : base(message)
		{
		}
	}
}
