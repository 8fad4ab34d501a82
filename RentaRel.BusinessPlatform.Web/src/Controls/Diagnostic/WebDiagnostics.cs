/*
 * Registers an application-scoped diagnostics factory. Its Create returns a new list holding a
 * single SQL connection string check for the CONNECT_STRING setting, whatever level is requested.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Environment.Diagnostics;
using RentaRel.Framework.Environment.Diagnostics.Impl;

namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    [PlatformServiceMetadata(PlatformElementType.Data, typeof(IDiagnosableFactory), "WebDiagnostics", Scope.Application)]
    [ApplicationServiceExport]
    public class WebDiagnostics: IDiagnosableFactory
    {
        public IEnumerable<IDiagnosable> Create(int a_level)
        {
            var diagnosable = new List<IDiagnosable> { new SqlConnectionStringCheck("CONNECT_STRING") };
            return diagnosable;
        }
    }
}
