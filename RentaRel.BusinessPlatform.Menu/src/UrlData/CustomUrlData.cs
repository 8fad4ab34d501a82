/*
 * Menu address given as a literal Url string that GetUrl returns as stored; it references no
 * versioned items, and only Url is serialized because the other properties are XmlIgnore.
 */
using System;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class CustomUrlData : IUrlData
    {
        public System.String Url { get; set; }

        [XmlIgnore]
        public UrlType UrlType
        {
            get { return UrlType.Custom; }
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
            return Url;
        }
        
        public override string ToString()
        {
            // Display text is the localized custom-address label, a colon and the raw Url; a null
            // Url leaves just the label and colon.
            return Resources.Lang.Menu.WlasnyAdres + ": " + Url;
        }
    }

}
