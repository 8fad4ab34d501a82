/*
 * Exception type that carries only a message.
 */
using System;

namespace RentaRel.BusinessPlatform.Web.WebLogger;

public class WebLoggerException : Exception
{
    public WebLoggerException(string a_message) : base(a_message) { }
}
