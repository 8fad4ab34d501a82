/*
 * Supplies the diagnostic checks for workflow services through two exported factories, one
 * registered at platform level and one at module level. Each Create is an iterator, so new check
 * objects are built every time its result is enumerated.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Environment.Diagnostics;
using RentaRel.Framework.Environment.Diagnostics.Impl;

namespace RentaRel.BusinessPlatform.Workflow.Services.Diagnostics
{
    /// <summary>
    /// Obiekty diagnozujące platformy
    /// </summary>
    [ApplicationServiceExport]
    [PlatformServiceMetadata(PlatformElementType.Platform, typeof(IDiagnosableFactory), "WorkflowDiagnostics")]
    public class WorkflowDiagnostics : IDiagnosableFactory
    {
        public IEnumerable<IDiagnosable> Create(int a_level)
        {
            yield return new SqlConnectionStringCheck("CONNECT_STRING");
        }
    }

    /// <summary>
    /// Obiekty diagnozujące platformy
    /// </summary>
    [ApplicationServiceExport]
    [PlatformServiceMetadata(PlatformElementType.Module, typeof(IDiagnosableFactory), "WorkflowModuleDiagnostics")]
    public class WorkflowModuleDiagnostics : IDiagnosableFactory
    {
        public IEnumerable<IDiagnosable> Create(int a_level)
        {
            yield return new AppSettingsCheck("WORKFLOW_HOSTING_SERVICE_SYSTEM_NAME", false);
            // Requires at least 2 processors and 4000 MB of physical memory; HardwareCheck reports
            // a shortfall as a warning.
            yield return new HardwareCheck(2, 4000);
        }
    }
}
