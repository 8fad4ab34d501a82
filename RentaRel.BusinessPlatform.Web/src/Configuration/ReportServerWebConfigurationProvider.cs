/*
 * Registers the report server configuration provider unchanged as the IReportServerConfiguration
 * implementation for the Web platform element, inheriting all of its members.
 */
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.ReportDesigner.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IReportServerConfiguration))]
    internal sealed class ReportServerWebConfigurationProvider : ReportServerConfigurationProvider
    {
    }
}
