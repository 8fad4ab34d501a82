using System;

namespace RentaRel.Scheduler.Client
{
    /// <summary>
    /// Signals that the scheduler service could not be reached, keeping the transport exception as
    /// the inner exception.
    /// </summary>
    public class ServiceUnavailableException : Exception
    {
        public ServiceUnavailableException(string message, Exception e) : base(message, e) { }
    }
}
