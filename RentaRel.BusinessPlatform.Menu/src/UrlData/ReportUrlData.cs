/*
 * Menu address pointing to a report by its path. GetUrl builds a report link with backslashes
 * turned into forward slashes, and Right asks the rights client for the right covering the report
 * under a fixed rights-set GUID; no versioned items are referenced.
 */
using System;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class ReportUrlData : IUrlData, IRightsConfigurableUrlData
    {
        public string ReportPath { get; set; }

        public VersionId Right
        {
            // The path is normalized before lookup: backslashes become slashes and leading slashes
            // are dropped, e.g. "\Sales\Q1" becomes "Sales/Q1"; a null ReportPath throws.
            get { return new VersionId(ObjectBuilder.GetInstance<IRightsClient>().GetRight(new Guid("B8DC917F-4C90-409b-8347-5B1C5B3D4DB7"), ReportPath.Replace("\\", "/").TrimStart('/'))); }
        }

        [XmlIgnore]
        public UrlType UrlType
        {
            get { return UrlType.Report; }
        }

        [XmlIgnore]
        public VersionId[] VersionIds
        {
            get { return null; }
        }

        public IUrlData GetDataFromUrl(string strUrl)
        {
            throw new NotImplementedException();
        }

        public string GetUrl()
        {
            return NavigationManager.GenerateElementLink(new ReportNavigationData
                                                             {
                                                                 ReportPath = ReportPath.Replace('\\', '/')
                                                             });
        }

        public override string ToString()
        {
            return Resources.Lang.Menu.Raport + ": " + ReportPath;
        }
    }
}
