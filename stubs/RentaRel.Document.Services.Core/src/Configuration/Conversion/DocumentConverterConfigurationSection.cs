// Stands in for the engine's "DocumentConverter" configuration section.
using System.Configuration;

namespace RentaRel.Document.Services.Core.Configuration.Conversion
{
    /// <summary>
    /// The converters' settings: &lt;DocumentConverter&gt;&lt;LibreConverter ... /&gt;&lt;/DocumentConverter&gt;.
    /// </summary>
    public class DocumentConverterConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("LibreConverter")]
        public LibreConverterConfigurationElement LibreConverter
        {
            get { return (LibreConverterConfigurationElement)this["LibreConverter"]; }
            set { this["LibreConverter"] = value; }
        }
    }
}
