/*
 * Picks the command for each request that reaches FrontController. Posted data holding a
 * SAMLResponse gets a response handler, and the UserCollectorMode setting decides which one. Any
 * other request gets a RequestGenerator, which starts a new authentication request.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web
{
    using System.Collections.Generic;
    using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.DataAccess;
    using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;

    /// <summary>
    /// Constructs command depends on type of request for data query.
    /// </summary>
    public static class CommandFactory
    {
        /// <summary>
        /// Generate and initialize command.
        /// </summary>
        /// <param name="a_parms">Request data.</param>
        /// <returns>Command instance to execute.</returns>
        public static ICommand Make(Dictionary<string, string> a_parms)
        {
            // A SAMLResponse field means the identity provider is posting back. The key test is
            // case-sensitive only if the parser's dictionary uses the default comparer.
            if (a_parms.ContainsKey("SAMLResponse"))
            {
                // The match is exact and case-sensitive. Any other value, including a missing
                // setting, selects ResponseClaimsHandler.
                if (IPConfiguration.SoleInstance["UserCollectorMode"] == "TRANSPARENT")
                {
                    return new Response.ResponseSecuredTokenHandler();
                }
                else
                {
                    return new Response.ResponseClaimsHandler();
                }
            }
            else
            {
                return new RequestGenerator();
            }
        }
    }
}
