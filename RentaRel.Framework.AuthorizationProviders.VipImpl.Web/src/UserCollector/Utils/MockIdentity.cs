/*
 * Fixed identity that always reports as authenticated and returns "Not used" as both its name and
 * its authentication type.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Utils
{
    using System;
    using System.Security.Principal;

    /// <summary>
    /// Mock identity instance for internal purposes.
    /// </summary>
    [Serializable]
    public class MockIdentity : MarshalByRefObject, IIdentity
    {
        /// <inheritdoc/>
        public string AuthenticationType
        {
            get { return "Not used"; }
        }

        /// <inheritdoc/>
        public bool IsAuthenticated
        {
            // Always true, so any principal built on this identity counts as authenticated.
            get { return true; }
        }

        /// <inheritdoc/>
        public string Name
        {
            get { return "Not used"; }
        }

   }
}
