/*
 * Keeps per-request state in HttpContext.Items to coordinate re-posting a form back to the same
 * URL. UpdatePostData records a form number, rewrites the request's form collection through a
 * RequestWrapper with extra values merged in, and flags a pending transfer. DoServerTransfer,
 * called with the same form number, then stores the JS container, clears the response and
 * server-transfers to the raw URL with the form kept. IsTransferred marks the transferred pass,
 * and FireOnce runs at most one handler call per request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web
{
	public static class RequestHelper
	{
		#region Class RequestHelperData
		private class RequestHelperData
		{
			public int FormNumber
			{
				get;
				set;
			}

			public bool TransferPage
			{
				get;
				set;
			}

			public bool PendingTransfer
			{
				get;
				set;
			}

			public bool WasActionFired
			{
				get;
				set;
			}

			public bool IsTransferred
			{
				get;
				set;
			}
		}
		#endregion

		#region Static Variables
		private static readonly string RequestHelperDataKey = "_RequestHelperDataKey_";

		/// <summary>
		/// Created lazily on first access within a request, so each request starts with every flag
		/// false and form number 0; needs HttpContext.Current to be set.
		/// </summary>
		private static RequestHelperData RequestData
		{
			get
			{
				var helper = HttpContext.Current.Items[RequestHelperDataKey] as RequestHelperData;

				if (helper == null)
				{
					return (RequestHelperData)(HttpContext.Current.Items[RequestHelperDataKey] = new RequestHelperData());
				}

				return helper;
			}
		}
		#endregion

		#region Public Methods
		public static RequestWrapper GetReadWriteRequestWrapper(HttpRequest request, bool wrapParams = true)
		{
			return new RequestWrapper(request, wrapParams);
		}

		public static bool IsTransferred
		{
			get { return RequestData.IsTransferred; }
		}

		public static bool PendingTransfer(int formNumber)
		{
			return RequestData.FormNumber == formNumber && RequestData.PendingTransfer;
		}

		/// <summary>
		/// The flag is per request, not per handler: once any call has run a handler, every later
		/// call in the same request is skipped. It is set before invoking, so a reentrant call from
		/// inside the handler does not fire again.
		/// </summary>
		public static void FireOnce<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs eventArgs) where TEventArgs : EventArgs
		{
			if (!RequestData.WasActionFired &&
				handler != null)
			{
				RequestData.WasActionFired = true;
				handler(sender, eventArgs);
			}
		}

		public static void UpdatePostData(int formNumber, IDictionary<string, string> additionalPostData, bool clearPostEvent)
		{
			RequestData.FormNumber = formNumber;

			// Change values that should be sent to a post to write access
			using (var requestWrapper = GetReadWriteRequestWrapper(HttpContext.Current.Request))
			{
				// Union compares whole key-value pairs, so a key present in both sources with
				// different values appears twice; the later assignment in the loop wins, letting
				// additionalPostData override the posted value.
				var postDataList = requestWrapper.Request.Form.AllKeys.Where(key => !string.IsNullOrEmpty(key))
					.ToDictionary(key => key, key => requestWrapper.Request.Form[key]).Union(additionalPostData).ToList();

				requestWrapper.Request.Form.Clear();
				postDataList.ForEach(item => requestWrapper.Request.Form[item.Key] = item.Value);
			}

			RequestData.PendingTransfer = true;
			RequestData.TransferPage = true;
		}

		/// <summary>
		/// If the form number does not match or UpdatePostData was not called, this only resets the
		/// flags and no transfer happens.
		/// </summary>
		public static void DoServerTransfer(int formNumber)
		{
			if (RequestData.FormNumber == formNumber &&
				RequestData.TransferPage)
			{
				RequestData.TransferPage = false;
				RequestData.PendingTransfer = false;
				RequestData.IsTransferred = true;

				JsArgumentsHelper.StoreJsContainer(HttpContext.Current);

				HttpContext.Current.Response.Clear();
				HttpContext.Current.Server.Transfer(HttpContext.Current.Request.RawUrl, true);
			}
			else
			{
				RequestData.TransferPage = false;
				RequestData.PendingTransfer = false;
			}
		}
		#endregion
	}
}
