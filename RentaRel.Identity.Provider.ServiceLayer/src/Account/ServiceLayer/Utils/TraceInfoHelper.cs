/*
 * Writes a trace message naming the method that called TraceInformation, such as
 * "AccountModule:CustomUpdate"; frame 1 is that caller.
 */
using System.Diagnostics;

namespace Account.ServiceLayer.Utils
{
    public static class TraceInfoHelper
    {
        private const string MODULE = "AccountModule";

        public static void TraceInformation()
        {
            var stackTrace = new StackTrace();
            if(stackTrace.GetFrame(1)!=null)
            {
                Trace.TraceInformation(string.Format("{0}:{1}", MODULE, stackTrace.GetFrame(1).GetMethod().Name));
            }
        }
    }
}
