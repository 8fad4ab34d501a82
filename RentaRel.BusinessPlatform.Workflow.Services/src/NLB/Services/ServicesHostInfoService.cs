/*
 * Describes the current services host as a component of type Service named after the machine and
 * process id, such as SRV01-4242. The constructor also sets that name as the logging context's
 * component name.
 */
using System.Runtime.CompilerServices;

using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Common.Logging;
using RentaRel.Framework.Environment;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    public class ServicesHostInfoService : IComponentInfoService
    {
        public ComponentInfo ComponentInfo { get; }

        public ServicesHostInfoService()
        {
            ComponentInfo = new ComponentInfo { Name = string.Format("{0}-{1}", Environment.PhysicalMachineName, Environment.CurrentProcessId), ComponentType = ComponentType.Service };

            ComponentLoggingContext.ComponentName = ComponentInfo.Name;
        }
    }
}
