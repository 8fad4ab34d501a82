/*
 * Writes a trace line naming the calling method, such as "RoleModule:Find" for a caller named
 * Find.
 */
using System.Diagnostics;

namespace Role.ServiceLayer.Utils
{
  public static class TraceInfoHelper
    {
      private const string MODULE = "RoleModule";

      public static void TraceInformation()
      {
          var trace = new StackTrace();
          if (trace.GetFrame(1) != null)
          {
              Trace.TraceInformation($"{MODULE}:{trace.GetFrame(1).GetMethod().Name}");
          }
      }
    }
}
