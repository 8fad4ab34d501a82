/*
 * Menu address that opens an element of a form: FormFile names the versioned form, and Formula,
 * evaluated against a shared empty configuration, yields the element id. GetUrl hands both to
 * NavigationManager, and FormFile also serves as the versioned item whose rights govern the entry.
 */
using System;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.Formula.Validation;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class FormUrlData : IUrlData, IRightsBasedUrlData
    {
        /// <summary>
        /// Shared by all instances and never given data in this class, so the formula is evaluated
        /// without configuration values.
        /// </summary>
        private static readonly FormulaConfiguration FormConfiguration = new FormulaConfiguration();
        /// <summary>
        /// Caches the computed element id; it is not reset when Formula is later replaced.
        /// </summary>
        private Object _elemId = null;

        [XmlIgnore]
        public Object ElemId
        {
            // Computed once: a null Formula or a null result gives -1, otherwise the value is cast
            // to Int32?, so a non-integer value throws; e.g. a formula returning 42 caches a boxed
            // 42.
            get { return _elemId ?? (_elemId = (Int32?) Formula?.CalculateValue(FormConfiguration).Value ?? -1); }
        }

        public VersionId FormFile { get; set; }

        [FormulaNodeValidator]
        public INode Formula { get; set; }


        public IUrlData GetDataFromUrl(string strUrl)
        {
            throw new NotImplementedException();
        }

        public string GetUrl()
        {
            return NavigationManager.GenerateElementLink(new FormNavigationData
                                                             {
                                                                 FormId = FormFile,
                                                                 ElementId = ElemId
                                                             });
        }

        [XmlIgnore]
        public UrlType UrlType => UrlType.Form;

        [XmlIgnore]
        public VersionId[] VersionIds => new[] {FormFile};

        public override string ToString()
        {
            // Uses ElemId, so calling ToString also evaluates and caches the formula.
            return string.Format("{0}: {1} {2}: {3}", Resources.Lang.Menu.Formularz, FormFile, Resources.Lang.Menu.Element, ElemId);
        }

        [XmlIgnore]
        public VersionId RightsConfigurableVersionId
        {
            get
            {                
                return FormFile;
            }
        }
    }


}
