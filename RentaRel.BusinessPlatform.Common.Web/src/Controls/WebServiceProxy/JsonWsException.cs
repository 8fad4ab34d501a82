using System;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
    /// <summary>
    /// Wyjątek obsługi serwisu JSON'owego
    /// </summary>
    public class JsonWsException
    {
        /// <summary>
        /// Wyjątek obsługi serwisu JSON'owego
        /// </summary>
        /// <param name="exception"> Przechwycony wyjątek. </param>
        /// <param name="request"> Zapytanie json'owe, w przypadku którego przechwycono wyjątek. </param>
        public JsonWsException(Exception exception, JsonWsRequest request)
        {
            // Passing the request only at the top level keeps it out of each nested inner
            // exception.
            WrappedException = exception;
            if (exception.InnerException != null)
            {
                // Inner exceptions are wrapped recursively so the whole chain serializes as nested
                // JSON objects.
                InnerException = new JsonWsException(WrappedException.InnerException, null);
            }

            // The exception object itself has no JSON attribute; only these copied fields describe
            // it to the client.
            ExceptionType = WrappedException.GetType().ToString();
            Message = WrappedException.Message;
            StackTrace = WrappedException.StackTrace;
            Request = request;
        }

        /// <summary>
        /// Przechwycony wyjątek.
        /// </summary>
        public Exception WrappedException { get; }

        /// <summary>
        /// Typ przechwyconego wyjątku.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exceptionType")]
        public string ExceptionType { get; set; }

        /// <summary>
        /// Komunikat w przechwyconym wyjątku.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Stos wywołań w przechwyconym wyjątku.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("stackTrace")]
        public string StackTrace { get; set; }

        /// <summary>
        /// Opakowany wyjątek w przechwyconym wyjątku.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("innerException")]
        public JsonWsException InnerException { get; set; }

        /// <summary>
        /// Zapytanie json'owe, w przypadku którego wystąpił wyjątek.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("request")]
        public JsonWsRequest Request { get; set; }

    }
}
