/*
 * Reads the ADFS settings from appSettings once, when the class is first used. Authentication
 * counts as enabled only when the setting is "true", in any letter case.
 */
using System;
using System.Web.Configuration;
namespace RentaRel.Framework.Mvc.Helpers
{
    public static class AdfsHelper
    {
        public static bool IsEnabled { get; } = bool.TrueString.Equals(WebConfigurationManager.AppSettings["ADFS_AUTHENTICATION"], StringComparison.OrdinalIgnoreCase);

        public static string Metadata { get; } = WebConfigurationManager.AppSettings["ADFS_METADATA"];

        public static string Realm { get; } = $"{WebConfigurationManager.AppSettings["ADFS_REALM"]?.TrimEnd('/')}/";
    }
}
