/*
 * Exception type for query string problems with the usual four constructors; the Serializable
 * attribute and the protected constructor let instances be serialized and restored.
 */
using System;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Common.Web.Exceptions
{
    [Serializable()]
    public class QueryStringException : Exception
    {
        public QueryStringException()
        {
        }

        public QueryStringException(string message)
            : base(message)
        {
        }

        public QueryStringException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected QueryStringException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
