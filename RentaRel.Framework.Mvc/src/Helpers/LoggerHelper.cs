/*
 * Gives each thread its own log buffer, created on first access, which callers append to and then
 * clear.
 */
using System;
using System.Text;
using RentaRel.Framework.Log;
namespace RentaRel.Framework.Mvc.Helpers
{
    public static class LoggerHelper
    {
        [ThreadStatic] private static StringBuilder _requestLogs;
        public static StringBuilder RequestLogs => _requestLogs ?? (_requestLogs = new StringBuilder());
    }
}
