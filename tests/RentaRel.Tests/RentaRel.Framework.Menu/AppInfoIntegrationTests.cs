/*
 * Runs the menu integration's role lookup in a fresh application domain per case, each with a
 * generated configuration file, and compares what comes back. Both the default and a named
 * provider must return the principal's roles. An undeclared section or an unknown provider type
 * must fail with MenuLoadingException. Results cross the domain boundary as a string stored in the
 * domain's data.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using RentaRel.Framework.Menu.Integration;
using Xunit;

namespace RentaRel.Tests.FrameworkMenu
{
    /// <summary>
    /// The provider is read once per application domain from MenuGroup/MenuSection, so each case
    /// runs in a new domain with its own configuration file.
    /// </summary>
    public class AppInfoIntegrationTests
    {
        /// <summary>
        /// Every configuration used here loads menus with FileLoader and the tests' PathStrategy.
        /// </summary>
        private const string LOADER = "<Loader impl=\"RentaRel.Framework.Menu.FileLoader, RentaRel.Framework.Menu\" />"
            + "<LoadingStrategy impl=\"RentaRel.Tests.FrameworkMenu.PathStrategy, RentaRel.Tests\" />";

        [Theory]
        [InlineData("")]
        [InlineData("<AppInfoProvider impl=\"RentaRel.Framework.Menu.Integration.VisionAppInfoProvider, RentaRel.Framework.Menu\" />")]
        public void UserRoles_ComeFromConfiguredProvider(string a_strProvider)
        {
            // With no AppInfoProvider element the roles must come out the same as with the named
            // provider.
            Assert.Equal("Admin,Users", RunInDomain("<MenuSection>" + a_strProvider + LOADER + "</MenuSection>"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<MenuSection><AppInfoProvider impl=\"RentaRel.Framework.Menu.Integration.NoSuchProvider, RentaRel.Framework.Menu\" />" + LOADER + "</MenuSection>")]
        public void BadConfiguration_FailsWithMenuLoadingException(string a_strSection)
        {
            Assert.Equal(nameof(MenuLoadingException), RunInDomain(a_strSection));
        }

        private static string RunInDomain(string a_strSection)
        {
            string strConfig = Path.GetTempFileName();
            // A null section leaves the section undeclared.
            File.WriteAllText(strConfig, "<?xml version=\"1.0\"?><configuration>" + (a_strSection == null ? "" : "<configSections><sectionGroup name=\"MenuGroup\">"
                + "<section name=\"MenuSection\" type=\"RentaRel.Framework.Menu.Integration.MenuSection, RentaRel.Framework.Menu\" />"
                + "</sectionGroup></configSections><MenuGroup>" + a_strSection + "</MenuGroup>") + "</configuration>");
            // The new domain probes the same base directory, so it loads the same assemblies, but
            // reads the temporary file as its configuration.
            AppDomain oDomain = AppDomain.CreateDomain("menu021", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = strConfig });
            try
            {
                // GetRoles is static, so the callback carries no instance into the other domain.
                oDomain.DoCallBack(GetRoles);
                return (string)oDomain.GetData("result");
            }
            finally
            {
                // Unloading in finally frees the domain and removes the file even when the
                // callback throws.
                AppDomain.Unload(oDomain);
                File.Delete(strConfig);
            }
        }

        private static void GetRoles()
        {
            // The principal is set inside the new domain, because the expected roles come from the
            // current thread's principal there.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Role, "Admin"), new Claim(ClaimTypes.Role, "Users") }, "Test"));
            string strResult;
            try
            {
                strResult = string.Join(",", AppInfoIntegration.GetUserRoles(null).Cast<string>());
            }
            catch (TypeInitializationException e)
            {
                // The failure surfaces wrapped by a type initializer, so the inner exception's
                // type name is the result.
                strResult = e.InnerException.GetType().Name;
            }
            AppDomain.CurrentDomain.SetData("result", strResult);
        }
    }
}
