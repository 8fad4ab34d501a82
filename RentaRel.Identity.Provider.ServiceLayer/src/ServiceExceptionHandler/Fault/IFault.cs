/*
 * Contract for fault data carrying a message and an exception message.
 */
using System;

namespace ServiceExceptionHandler.Fault
{
    public interface IFault
    {
        String Message { get; set; }
        String ExceptionMessage { get; set; }
    }
}
