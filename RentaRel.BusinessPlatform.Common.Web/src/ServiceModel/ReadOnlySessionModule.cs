/*
 * Switches session state to read-only for requests whose raw URL contains any configured handler
 * address. It runs at PostMapRequestHandler, after the handler is known but before session state
 * is acquired, which is the point where ASP.NET still accepts a new SessionStateBehavior.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using JetBrains.Annotations;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.Web.ServiceModel
{
	[UsedImplicitly]
	public class ReadOnlySessionModule : IHttpModule
	{
		public void Init(HttpApplication context)
		{
			context.PostMapRequestHandler += PostMapRequest;
		}

		private static void PostMapRequest(object sender, EventArgs e)
		{
			var configuration = ObjectBuilder.GetInstance<IReadOnlySessionModuleConfiguration>();

			var context = HttpContext.Current;
			// Plain substring match on RawUrl, which includes the query string; for example, the
			// address "/api/ping" matches "/app/api/ping?x=1".
			if (configuration.HandlerAddresses.Any(addr => context.Request.RawUrl.Contains(addr)))
			{
				context.SetSessionStateBehavior(SessionStateBehavior.ReadOnly);
			}
		}

		public void Dispose()
		{
		}
	}
}
