/*
 * Menu address that refers to a special page by its Identifier. GetUrl looks the page up in the
 * menu configuration on each call and turns its stored address into a link, while Right asks the
 * rights client for the page's right under the same GUID that SpecialPagesRightsExternalService
 * publishes pages with.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Menu.Configuration;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class SpecialPageUrlData : IUrlData, IRightsConfigurableUrlData
    {
        public String Identifier { get; set; }

        public IUrlData GetDataFromUrl(string strUrl)
        {
            throw new NotImplementedException();
        }

        public string GetUrl()
        {
            // Identifiers are compared with ==, which is ordinal and case-sensitive; with
            // duplicates the first configured page wins.
            var sPage = ObjectBuilder.GetInstance<IMenuConfiguration>().SpecialPages.FirstOrDefault(oPage => oPage.Identifier == Identifier);
            // An unknown identifier, like a page without an address below, yields an empty string
            // rather than an exception.
            if (sPage == null)
            {
                return string.Empty;
            }
            string strSpecialPageAddress = sPage.Url;
            if (string.IsNullOrEmpty(strSpecialPageAddress))
            {
                return string.Empty;
            }
            // App-relative addresses are rooted at the application's virtual path, e.g. "~/x.aspx"
            // under "/app" becomes "/app/x.aspx", and under "/" becomes "/x.aspx".
            if (strSpecialPageAddress.StartsWith("~/"))
                return System.Web.HttpRuntime.AppDomainAppVirtualPath?.TrimEnd('/') + strSpecialPageAddress.TrimStart('~');
            // Any other address, absolute or relative, is returned unchanged.
            return strSpecialPageAddress;
        }

        [XmlIgnore]
        public UrlType UrlType
        {
            get { return UrlType.SpecialPage; }
        }

        [XmlIgnore]
        public VersionId[] VersionIds
        {
            get { return null; }
        }

        public override string ToString()
        {
            return Resources.Lang.Menu.StronaSpecjalna + ": " + Identifier;
        }

        public VersionId Right
        {
            // Identifier is passed as-is, matching the ExternalRight identifiers that
            // SpecialPagesRightsExternalService builds from each page's Identifier.
            get { return new VersionId(ObjectBuilder.GetInstance<IRightsClient>().GetRight(new Guid("2E1B28AC-703D-4302-B5C8-696BDBA85EBB"), Identifier)); }
        }
    }
}
