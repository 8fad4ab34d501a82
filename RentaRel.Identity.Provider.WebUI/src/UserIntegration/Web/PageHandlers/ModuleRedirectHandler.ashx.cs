/*
 * Sends the signed-in user on to another application: ProcessRequest looks up the handler and
 * redirect addresses for the AppId query value, and Send logs on if needed, then posts the user's
 * token as SAMLResponse with the redirect address as RelayState. Responses are never cached, and
 * the request's session is kept in Session.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.DataAccess;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using static RentaRel.Identity.Provider.WebControls.Impl.Cache;

namespace UserIntegration.Web.PageHandlers
{
	public class ModuleRedirectHandler : IHttpHandler, IRequiresSessionState, ISessionAccess
	{
		public void ProcessRequest(HttpContext context)
		{
			context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

			Session = context.Session;
			var appId = context.Request.QueryString["AppId"];

			// AppId must be a Guid string; a missing or malformed value throws here, before any
			// lookup.
			var appKey = new Guid(appId);

			var handlerAddress = MenuItems.GetHandlerAddressForKey(appKey);

			var redirectAddress = MenuItems.GetRedirectAddressForKey(appKey);

			// If either address is unknown, the response stays empty.
			if (handlerAddress == null || redirectAddress == null)
				return;

			Send(context, handlerAddress, (redirectAddress == null) ? string.Empty : redirectAddress.ToString());
		}

		public bool IsReusable
		{
			get
			{
				return false;
			}
		}

		public void Send(HttpContext aContext, string aDestinationHandlerAddress, string aDestinationUrl)
		{
			if (AuthorizationProviderFactory.CurrentUser == null)
			{
				AuthorizationProviderFactory.PerformLogOn();
			}

			UserInfoFull l_user = AuthorizationProviderFactory.CurrentUser as UserInfoFull;

			// A user that is not a valid UserInfoFull, even after the logon attempt, also leaves
			// an empty response.
			if (l_user == null || !l_user.IsValid)
			{
				return;
			}

			Dictionary<string, string> l_values = new Dictionary<string, string>();
			l_values.Add("SAMLResponse", l_user.TokenContent);
			l_values.Add("RelayState", aDestinationUrl);

			PostBindingBuilder.Send(aDestinationHandlerAddress, l_values, aContext);
		}

		public HttpSessionState Session { get; private set; }
	}
}
