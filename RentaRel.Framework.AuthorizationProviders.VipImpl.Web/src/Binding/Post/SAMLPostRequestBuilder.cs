/*
 * Builds a SAML authentication request and posts it through the browser to the identity provider.
 * The constructor stores a request generator, the relay state and the issuer. Send asks the
 * generator for the request text built from a RequestSecurityToken of issuer and relay state, and
 * stores it under the key SAMLRequest. It adds RelayState when that value is non-empty and hands
 * the fields to PostBindingBuilder.Send, along with the destination read from configuration.
 */
using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;
using HttpContext = System.Web.HttpContext;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding.Post
{
    /// <summary>
    /// Budowniczy POST
    /// </summary>
    public class SAMLPostRequestBuilder : IBindingBuilder
    {
        #region Fields

        private readonly IProtocolGenerate m_protocolGenerator;
        private readonly string m_strIssuedBy;
        private readonly string m_relayState;
        /// <summary>
        /// Read from the IdentityProvider configuration entry once per instance, because the field
        /// initializer runs before the constructor body.
        /// </summary>
        private readonly string m_destinationUrl = IPConfiguration.SoleInstance["IdentityProvider"];
        #endregion

        #region .ctor

        /// <param name="a_protocolGenerator">IProtocolGenerate do generowania SAMLRequest(zawsze SAML)</param>
        /// <param name="a_strRelayState">RelayState</param>
        /// <param name="a_strIssuedBy">string Issuer(url aplikacji jest domyślnie)</param>
        public SAMLPostRequestBuilder(IProtocolGenerate a_protocolGenerator, string a_strRelayState, string a_strIssuedBy)
        {
            m_protocolGenerator = a_protocolGenerator;
            m_relayState = a_strRelayState;
            m_strIssuedBy = a_strIssuedBy;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Generuje claimy w SAMLRequest i wysyła ten POST narzędziami de facto samowystarczalnie
        /// </summary>
        /// <param name="a_context">The Context.</param>
        public void Send(HttpContext a_context)
        {
            var dataToSend = new Dictionary<string, string>();
            string strRequest = m_protocolGenerator.GetRequest(new RequestSecurityToken(m_strIssuedBy, m_relayState));
            // A null request ends Send with InvalidOperationException before anything is posted,
            // while an empty string passes this check.
            if (strRequest == null)
                throw new System.InvalidOperationException(Errors.MustSetRequest);
            dataToSend.Add("SAMLRequest", strRequest);

            // When the relay state is null or empty the field is left out, so the posted data
            // carries only SAMLRequest.
            if (!string.IsNullOrEmpty(m_relayState))
                dataToSend.Add("RelayState", m_relayState);

            PostBindingBuilder.Send(m_destinationUrl, dataToSend, a_context);
        }

        #endregion
    }
}
