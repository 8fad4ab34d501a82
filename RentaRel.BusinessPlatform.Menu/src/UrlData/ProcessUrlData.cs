/*
 * Menu address that starts a new workflow from the versioned WorkflowFile. UrlType and GetUrl are
 * virtual so a subclass can reuse the stored workflow id with other navigation data, while
 * VersionIds and ToString stay shared and ToString follows the overridden UrlType.
 */
using System;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.Framework.ComponentModel.TypeConverters;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class ProcessUrlData : IUrlData
    {
        [XmlIgnore]
        public virtual UrlType UrlType
        {
            get { return UrlType.Process; }
        }

        [XmlIgnore]
        public VersionId[] VersionIds
        {
            // Built on each read as a one-element array holding WorkflowFile, which the entry
            // depends on.
            get { return new[] {WorkflowFile}; }
        }

        public VersionId WorkflowFile { get; set; }

        public IUrlData GetDataFromUrl(string strUrl)
        {
            throw new NotImplementedException();
        }

        public virtual string GetUrl()
        {
            return NavigationManager.GenerateElementLink(new StartNewWorkflowNavigationData
                                                             {
                                                                 WorkflowId = WorkflowFile
                                                             });
        }
        
        public override string ToString()
        {
            // The label is the enum description of the actual UrlType, so a subclass that
            // overrides UrlType gets its own label without overriding ToString.
            return string.Format("{0}: {1}", EnumTypeConverter.GetEnumDescription(UrlType), WorkflowFile);
        }
    }
}
