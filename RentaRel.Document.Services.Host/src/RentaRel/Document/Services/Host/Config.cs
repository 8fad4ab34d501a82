/*
 * Reads the host's service name, display name and description from appSettings once, when the
 * static class is first touched. A key that is absent leaves its field null.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace RentaRel.Document.Services.Host
{
    [ExcludeFromCodeCoverage]
    internal static class Config
    {
        private static string GetConfigurationValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        #region DocumentHostSettings

        public static string VDSHostDescription = GetConfigurationValue("VDSHostDescription");

        public static string VDSHostDisplayName = GetConfigurationValue("VDSHostDisplayName");

        public static string VDSHostServiceName = GetConfigurationValue("VDSHostServiceName");

        #endregion
    }
}
