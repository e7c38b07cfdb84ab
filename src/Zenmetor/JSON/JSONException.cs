/*
 * Exception type for the JSON namespace; its four constructors pass message, inner exception or
 * serialization data unchanged to the Exception base constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Zenmetor.JSON
{
    [Serializable]
    public class JSONException : Exception
    {
        public JSONException() 
        { 
        }

        public JSONException(string message) : base(message) 
        { 
        }

        public JSONException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected JSONException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
