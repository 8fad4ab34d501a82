using System;
using System.Diagnostics;
using System.Web;
using System.Web.Configuration;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc.Helpers;
using RentaRel.Framework.Mvc.Resources;
namespace RentaRel.Framework.Mvc.Modules
{
    /// <summary>
    ///	    The HttpModule that measures the execution time of web requests and logs
    ///	    a warning with the collected request logs when the configured limit is exceeded.
    /// </summary>
    public class RequestLoggerHttpModule : IHttpModule
    {

        #region Public members
        /// <summary>
        ///	    You should never need to call this method directly because ASP.NET
        ///	    automatically calls it as part of the HttpModule contract. This method
        ///	    receives an <see cref="HttpApplication"/> instance that it can use to
        ///	    attach event handlers to the pipeline that handle the various events
        ///	    sent by ASP.NET during a web request.
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.BeginRequest += OnBeginRequest;
            context.EndRequest += OnEndRequest;
        }

        /// <summary>
        /// The stopwatch is kept in the request's Items, not on the module, so each request times
        /// itself even when one module instance serves many requests.
        /// </summary>
        public virtual void OnBeginRequest(object sender, EventArgs e)
        {
            var app = sender as HttpApplication;
            if (app != null)
                app.Context.Items["log_stopwatch"] = Stopwatch.StartNew();
        }

        public virtual void OnEndRequest(object sender, EventArgs e)
        {
            var app = sender as HttpApplication;
            var stopwatch = app?.Context.Items["log_stopwatch"] as Stopwatch;
            if (stopwatch == null)
                return;

            stopwatch.Stop();

            // A missing or non-numeric LogRequestWebTimeMs setting falls back to 10000 ms. A
            // request that takes exactly the limit is not logged, because the test is strictly
            // greater.
            if (!int.TryParse(WebConfigurationManager.AppSettings["LogRequestWebTimeMs"], out int requestMaxExecutionTime))
                requestMaxExecutionTime = 10000;

            if (stopwatch.ElapsedMilliseconds > requestMaxExecutionTime)
            {
                // The summary line goes in front of the collected logs so the warning opens with
                // the URL and times.
                LoggerHelper.RequestLogs.Insert(0, string.Format(Lang.RequestTimeExceeded0MsUrl1Time2Ms, requestMaxExecutionTime, app.Context.Request.Url.AbsoluteUri, stopwatch.ElapsedMilliseconds) + System.Environment.NewLine);

                Logger.LogWarning("RequestTime", LoggerHelper.RequestLogs.ToString());
            }

            // The buffer is cleared whether or not a warning was written. Requests without a
            // stopwatch return earlier and leave it untouched.
            LoggerHelper.RequestLogs.Clear();
        }

        public virtual void Dispose()
        { }

        #endregion
    }
}
