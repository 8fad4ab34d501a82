/*
 * Registers an IReportServerConfiguration provider for the server element; it adds no members, so
 * all behaviour comes from ReportServerConfigurationProvider.
 */
using System.ComponentModel.Composition;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.ReportDesigner.Configuration;

namespace RentaRel.BusinessPlatform.Services.Host.Configuration
{
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IReportServerConfiguration))]
  internal sealed class ReportServiceConfigurationProvider : ReportServerConfigurationProvider
  {
  }
}
