/*
 * Menu address that opens a list identified by the versioned ListFile; the same id is reported as
 * the versioned item the entry depends on and as the item whose rights govern the entry.
 */
using System;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class ListUrlData : IUrlData, IRightsBasedUrlData
    {
        public VersionId ListFile { get; set; }

        [XmlIgnore]
        public VersionId RightsConfigurableVersionId
        {
            get
            {
                return ListFile;
            }
        }
        [XmlIgnore]
        public UrlType UrlType
        {
            get { return UrlType.List; }
        }

        [XmlIgnore]
        public VersionId[] VersionIds
        {
            // A one-element array built on each read, so a null ListFile yields an array holding
            // null rather than null itself.
            get { return new[] {ListFile}; }
        }

        public IUrlData GetDataFromUrl(string strUrl)
        {
            throw new NotImplementedException();
        }

        public string GetUrl()
        {
            // The link is generated by NavigationManager from navigation data that carries only
            // the list id.
            return NavigationManager.GenerateElementLink(new ListNavigationData
                                                             {
                                                                 ListId = ListFile
                                                             });
        }

        public override string ToString()
        {
            // Display is the localized list label followed by ListFile formatted through its own
            // ToString.
            return string.Format("{0}: {1}", Resources.Lang.Menu.Lista, ListFile);
        }
    }

}
