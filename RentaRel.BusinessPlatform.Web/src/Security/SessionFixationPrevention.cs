#region Using Directives

using System.Web;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.Framework;

#endregion

namespace RentaRel.BusinessPlatform.Web.Security
{
	/// <summary>
	/// Implements the behavior of the VBP application needed to prevent session fixation attacks.
	/// </summary>
	public static class SessionFixationPrevention
	{
		private const string SessionFixationMarker = nameof(SessionFixationMarker);

		private static readonly ISecurityWebConfiguration Sm_securityConfig = ObjectBuilder.GetInstance<ISecurityWebConfiguration>();
		
		/// <summary>
		/// Resets the current session identifier and sends it to the client if the session is new and not restored.
		/// </summary>
		/// <param name="a_isPostBack">True if the recent request was a postback request, otherwise false.</param>
		public static void ResetSessionAndSessionCookie(bool a_isPostBack)
		{
			// A postback or an already marked session keeps its identifier; only a first, unmarked
			// request gets a new one.
			if (!Sm_securityConfig.SessionFixationPrevention ||
			    a_isPostBack || HttpContext.Current.Session[SessionFixationMarker] != null)
			{
				return;
			}

			// Abandon alone does not clear the identifier held by the browser, so the cookie is
			// blanked as well.
			HttpContext.Current.Session.Abandon();

			ResetSessionCookie();
		}

		/// <summary>
		/// Resets the session cookie and sends it to the client.
		/// </summary>
		public static void ResetSessionCookie()
		{
			if (!Sm_securityConfig.SessionFixationPrevention)
			{
				return;
			}

			var context		= HttpContext.Current;
			var cookieName	= Sm_securityConfig.SessionCookieName;

			// The path must match the application path or the browser keeps the old session cookie
			// alongside the empty one.
			context.Response.Cookies.Add(new HttpCookie(cookieName, string.Empty) { Path = context.Request.ApplicationPath });
		}

		/// <summary>
		/// Marks the current session as valid.
		/// </summary>
		public static void MarkSessionAsValid()
		{
			if (!Sm_securityConfig.SessionFixationPrevention)
			{
				return;
			}

			// Any non-null value counts as marked; only the null check reads it.
			HttpContext.Current.Session[SessionFixationMarker] = 1;
		}
	}
}
