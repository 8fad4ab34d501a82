/*
 * Gives service classes a helper that writes the calling method's name, prefixed with the module
 * name, to the trace output.
 */
namespace ProfileToHierarchy.ServiceLayer.Impl
{
    using System.Diagnostics;

    public abstract class BaseServiceLayer
    {
        private const string MODULE = "ProfileToHierarchyModule";

        protected static void TraceInformation()
        {
            StackTrace stackTrace = new StackTrace();
            // Frame 0 is TraceInformation itself and frame 1 is its caller, so a call from
            // GetAccountById logs ProfileToHierarchyModule:GetAccountById.
            if (stackTrace.GetFrame(1) != null)
            {
                Trace.TraceInformation(string.Format(
                    "{0}:{1}",
                    MODULE,
                    stackTrace.GetFrame(1).GetMethod().Name));
            }
        }
    }
}
