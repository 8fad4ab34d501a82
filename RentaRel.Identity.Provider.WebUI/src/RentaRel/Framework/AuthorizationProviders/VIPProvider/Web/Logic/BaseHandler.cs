/*
 * Base for HTTP handlers that need session state and must check a raw request string. IsReusable
 * is false, so each request gets a new handler instance and its fields.
 */
using System;
using System.Web;
using System.Web.SessionState;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;


namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic
{
    public abstract class BaseHandler : IHttpHandler, IRequiresSessionState, ITokenValidator
    {
        #region Implementation of IHttpHandler

        public abstract void ProcessRequest(HttpContext context);

        public Boolean IsReusable
        {
            get { return false; }
        }

        #endregion

        public abstract Boolean ValidateRequest(String aRequest);
    }
}
