/*
 * Extends HttpContext to build the application root URL by joining the request scheme, authority
 * (host and any non-default port) and application path.
 */
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web
{
	public static class ApplicationInfo
	{
		public static string GetBaseUrl(this HttpContext a_context)
		{
			HttpRequest l_httpRequest = a_context.Request;
			return $"{l_httpRequest.Url.Scheme}://{l_httpRequest.Url.Authority}{l_httpRequest.ApplicationPath}";
		}
	}
}
