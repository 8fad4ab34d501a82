/*
 * Exposes the running HttpApplication and a VirtualPathProvider, plus application and session
 * lifecycle handlers. Most handlers have the standard (object sender, EventArgs e) signature.
 * Application_PreSendRequestHeaders takes no arguments, and CustomExceptionHandling returns a
 * bool.
 */
using System;
using System.Web;
using System.Web.Hosting;

namespace RentaRel.Framework.Mvc
{
	public interface IProjectSpecifiedHttpApplication
	{
		HttpApplication CurrentHttpApplication { get; }

		VirtualPathProvider VirtualPathProvider { get; }

		void Application_AuthenticateRequest(object sender, EventArgs e);

		void Application_BeginRequest(object sender, EventArgs e);

		void Application_End(object sender, EventArgs e);

		void Application_EndRequest(object sender, EventArgs e);

		void Application_Error(object sender, EventArgs e);

		void Application_Start(object sender, EventArgs e);

		bool CustomExceptionHandling();

		void Session_End(object sender, EventArgs e);

		void Session_Start(object sender, EventArgs e);

		void Application_PreSendRequestHeaders();

		void Application_AcquireRequestState(object sender, EventArgs e);
	}
}
