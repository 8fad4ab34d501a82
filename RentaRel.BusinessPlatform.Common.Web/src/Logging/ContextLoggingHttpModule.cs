/*
 * Tags each web request with a fresh marker of the form "[WEB:<new GUID>]" in the NLog scope
 * property "webContext", pushed at BeginRequest and pushed again as null at EndRequest, so log
 * entries written during one request share one value.
 */
using RentaRel.Framework.Log;
using System;
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web.Logging
{
    public sealed class ContextLoggingHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.BeginRequest += OnBeginRequest;
            context.EndRequest += OnEndRequest;
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            NLog.ScopeContext.PushProperty("webContext", $"[WEB:{Guid.NewGuid()}]");
        }
        private void OnEndRequest(object sender, EventArgs e)
        {
            NLog.ScopeContext.PushProperty("webContext", null);
        }

        public void Dispose()
        {
        }
    }
}
