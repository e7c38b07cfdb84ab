using System;

namespace Analytics
{
    /// <summary>
    /// An analytics value could not be computed; reported to Crittercism with the failure under it.
    /// </summary>
    public class AnaliticException : Exception
    {
        public AnaliticException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
