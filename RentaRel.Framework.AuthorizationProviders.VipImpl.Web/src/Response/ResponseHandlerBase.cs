/*
 * Handles a posted SAML response: it reads the POST fields, checks the token's time window, claims
 * and signature, stores the user through a collector, then posts the leftover fields on to a relay
 * URL. Subclasses only decide how the token is saved through SaveUser, which runs after every
 * check passes and after the collector is set. Any failed check throws
 * SecurityTokenValidationException. A post without SAMLResponse is transferred to the configured
 * not-authorized action with code 1.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Web;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts;
using NotAuthorize = RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.NotAuthorize;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding.Post;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Utils;
using RentaRel.Framework.Environment;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Response
{
    public abstract class ResponseHandlerBase : ICommand
    {
        private IUserCollector userCollector;

        protected abstract void SaveUser(IIdentity a_user, SecurityToken a_requestedSecurityToken);

        public virtual void Execute(HttpContext a_context)
        {
            PostBindingParser decoder = new PostBindingParser(a_context);
            var otherData = decoder.Data;

            string relayState = null;
            SecurityToken requestedSecurityToken = null;

            // RelayState and SAMLResponse are removed from otherData so that only the remaining
            // posted fields are forwarded by Send at the end.
            if (decoder.Data.ContainsKey("RelayState"))
            {
                relayState = decoder.Data["RelayState"];
                otherData.Remove("RelayState");
            }

            string tokenContent = null;
            if (decoder.Data.ContainsKey("SAMLResponse"))
            {
                tokenContent = decoder.Data["SAMLResponse"];
                otherData.Remove("SAMLResponse");
            }
            else
            {
                // Server.Transfer ends processing of this request, so the parsing below only runs
                // when SAMLResponse was posted.
                a_context.Server.Transfer(GetNotAuthorizeURL(1));
            }

            PostResponseParser parser = new PostResponseParser(tokenContent);
            requestedSecurityToken = parser.Token;

            // The time window and claims are checked before the signature, and the nonzero code
            // picks the exception message.
            int validateTokenReason = ValidateToken(requestedSecurityToken);
            if (validateTokenReason != 0)
            {
                throw new System.IdentityModel.Tokens.SecurityTokenValidationException(NotAuthorize.FailReason.GetErrorMessage(validateTokenReason));
            }

            if (!TokenValidator.ValidateToken(requestedSecurityToken.TokenContent, IPConfiguration.SoleInstance["ResponseCertificatePath"]))
            {
                throw new System.IdentityModel.Tokens.SecurityTokenValidationException("Token signature is incorrect");
            }
            
            // Either setting yields a SessionUserCollector over the current session. It must be
            // set here because SaveUser reads it through UserCollector.
            if (IPConfiguration.SoleInstance["UserCollectorContainer"] == "SESSION")
                userCollector = new SessionUserCollector(a_context.Session);
            else
                userCollector = new SessionUserCollector(a_context.Session);
                
            
            SaveUser(new MockIdentity(), requestedSecurityToken);
            // The relay target is kept only if it is local or equals the configured firstPage.
            // Anything else, including a null or empty value, falls back to the application root
            // path.
            if (!IsLocalUrl(relayState, a_context) && relayState != IPConfiguration.SoleInstance["firstPage"])
                relayState = a_context.Request.ApplicationPath;
            PostBindingBuilder.Send(relayState, otherData, a_context);
        }

        private static bool IsLocalUrl(string a_url, HttpContext a_context)
        {
            if (string.IsNullOrEmpty(a_url))
                return false;
            Uri uri;
            if (!Uri.TryCreate(a_url, UriKind.RelativeOrAbsolute, out uri))
                return false;
            // Relative URLs are local unless they begin with //, /\ or \, which browsers can
            // resolve to another host.
            if (!uri.IsAbsoluteUri)
                return !a_url.StartsWith("//") && !a_url.StartsWith("/\\") && !a_url.StartsWith("\\");
            // Absolute URLs count as local only over http or https and with the same host as the
            // current request, compared case-insensitively. Ports are not compared.
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) &&
                string.Equals(uri.Host, a_context.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetNotAuthorizeURL(int a_nCode)
        {
            return IPConfiguration.SoleInstance["notAuthorizeAction"] + "?code=" + a_nCode;
        }


        private static int ValidateToken(SecurityToken a_rstToken)
        {
            if (a_rstToken == null)
                return 1;
            // Both bounds are exclusive: a token whose ValidFrom or ValidTo equals now fails with
            // code 3, as does one missing either date.
            if (!a_rstToken.ValidFrom.HasValue ||
                DateTime.Compare(a_rstToken.ValidFrom.Value, DateTimeApp.Now) >= 0 ||
                !a_rstToken.ValidTo.HasValue ||
                DateTime.Compare(a_rstToken.ValidTo.Value, DateTimeApp.Now) <= 0)
            {
                return 3;
            }
            // Code 2 is only reached for an in-date token whose sole claim is the literal EMPTY.
            if (a_rstToken.Claims.Count == 1 && a_rstToken.Claims[0] == "EMPTY")
            {
                return 2;
            }
            return 0;
        }

        protected IUserCollector UserCollector
        {
            get { return userCollector; }
            set { userCollector = value; }
        }
    }
}
