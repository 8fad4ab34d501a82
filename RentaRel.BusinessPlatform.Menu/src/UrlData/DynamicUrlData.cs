/*
 * Menu address computed at call time by evaluating the UrlFormula node against a formula
 * configuration filled from FormulaConfigurationNodes. GetUrl and ToString both evaluate the
 * formula afresh on each call, and the entry references no versioned items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.Formula.Validation;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.Framework.Formula;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class DynamicUrlData : IUrlData
    {
        public Dictionary<string, Object> FormulaConfigurationNodes { get; set; }

        [FormulaNodeValidator]
        public INode UrlFormula { get; set; }

        private FormulaConfiguration Configuration
        {
            get
            {
                // A new configuration is built on every access, copying each key/value pair
                // through SetData; FormulaConfigurationNodes must be non-null here or the foreach
                // throws.
                FormulaConfiguration configuration = new FormulaConfiguration();

                foreach (KeyValuePair<string, Object> keyValuePair in FormulaConfigurationNodes)
                {
                    configuration.SetData(keyValuePair.Key, keyValuePair.Value);
                }
                return configuration;
            }
        }

        [XmlIgnore]
        public UrlType UrlType
        {
            get { return UrlType.Dynamic; }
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
            // The formula result is cast to String, so a value of another type throws
            // InvalidCastException; a null UrlFormula throws here.
            return (String)UrlFormula.CalculateValue(Configuration).Value;
        }
        
        public override string ToString()
        {
            // A null UrlFormula shows the localized empty label instead of being evaluated.
            return Resources.Lang.Menu.Dynamiczny + ": " + (UrlFormula == null ? Resources.Lang.Menu.Pusty : UrlFormula.CalculateValue(Configuration).Value);
        }
    }

}
