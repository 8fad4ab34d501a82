using System;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.ReportDesigner.Services;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.Web.Controls.Report
{
    /// <summary>
    /// The report page's access check: the report's right, keyed by its path as the menu's report entries key it.
    /// </summary>
    [ApplicationServiceExport]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IReportAccess))]
    public class ReportAccess : IReportAccess
    {
        public bool CheckAccess(string a_reportPath)
        {
            var rightsClient = ObjectBuilder.GetInstance<IRightsClient>();
            return rightsClient.CheckRights(rightsClient.GetRight(new Guid("B8DC917F-4C90-409b-8347-5B1C5B3D4DB7"), a_reportPath.Replace("\\", "/").TrimStart('/')));
        }
    }
}
