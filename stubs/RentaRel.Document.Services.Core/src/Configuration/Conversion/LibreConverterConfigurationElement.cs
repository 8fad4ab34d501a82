// Stands in for the engine's LibreOffice converter pool settings; values are kept as written and parsed by the host.
using System.Configuration;

namespace RentaRel.Document.Services.Core.Configuration.Conversion
{
    /// <summary>
    /// The LibreOffice conversion pool's settings, as attributes of &lt;LibreConverter&gt;.
    /// </summary>
    public class LibreConverterConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("LibreConverterJarPath")]
        public string LibreConverterJarPath
        {
            get { return (string)this["LibreConverterJarPath"]; }
            set { this["LibreConverterJarPath"] = value; }
        }

        [ConfigurationProperty("InitialDocumentPath")]
        public string InitialDocumentPath
        {
            get { return (string)this["InitialDocumentPath"]; }
            set { this["InitialDocumentPath"] = value; }
        }

        [ConfigurationProperty("RootPath")]
        public string RootPath
        {
            get { return (string)this["RootPath"]; }
            set { this["RootPath"] = value; }
        }

        [ConfigurationProperty("BinPath")]
        public string BinPath
        {
            get { return (string)this["BinPath"]; }
            set { this["BinPath"] = value; }
        }

        [ConfigurationProperty("WorkTimeOut")]
        public string WorkTimeOut
        {
            get { return (string)this["WorkTimeOut"]; }
            set { this["WorkTimeOut"] = value; }
        }

        [ConfigurationProperty("ForceCleanWorkingPath")]
        public string ForceCleanWorkingPath
        {
            get { return (string)this["ForceCleanWorkingPath"]; }
            set { this["ForceCleanWorkingPath"] = value; }
        }

        [ConfigurationProperty("WorkerAmount")]
        public string WorkerAmount
        {
            get { return (string)this["WorkerAmount"]; }
            set { this["WorkerAmount"] = value; }
        }

        [ConfigurationProperty("StartingPort")]
        public string StartingPort
        {
            get { return (string)this["StartingPort"]; }
            set { this["StartingPort"] = value; }
        }
    }
}
