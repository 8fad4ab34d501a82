/*
 * Forwards user role lookups for a context to a single shared provider.
 */
using System.Collections;

namespace RentaRel.Framework.Menu.Integration
{
    public static class AppInfoIntegration
    {
        public static IList GetUserRoles(object a_context)
        {
            return M_oAppInfoProvider.GetUserRoles(a_context);
        }

        /// <summary>
        /// Built once by the factory when the class is initialized.
        /// </summary>
        private static readonly IAppInfoProvider M_oAppInfoProvider = AppInfoProviderFactory.MakeAppInfoProvider();
    }
}
