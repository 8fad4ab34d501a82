using System;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// Runs a test in an application domain of its own, so that what it registers in ObjectBuilder, the runtimes it
  /// starts and the in-process endpoints it binds stay out of the other parts' tests. The domain is not unloaded:
  /// Mono cannot unload a domain whose socket threads are still waiting in native calls.
  /// </summary>
  internal static class IsolatedDomain
  {
    public static void Run(CrossAppDomainDelegate a_test)
    {
      AppDomain.CreateDomain("workflow-" + a_test.Method.Name, null, AppDomain.CurrentDomain.SetupInformation).DoCallBack(a_test);
    }
  }
}
