/*
 * Makes the request's Form collection, and optionally Params, writable while the wrapper lives by
 * setting the private _readOnly field of NameObjectCollectionBase through reflection. Dispose sets
 * the field back to true, so the wrapper belongs in a using block.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web
{
	public class RequestWrapper : IDisposable
	{
		private static readonly FieldInfo ReadOnlyField = typeof (NameObjectCollectionBase).GetField("_readOnly", BindingFlags.Instance | BindingFlags.NonPublic);

		public HttpRequest Request { get; }

		private bool WrapParams { get; }

		internal RequestWrapper(HttpRequest request, bool wrapParams)
		{
			Request = request;
			WrapParams = wrapParams;

			ReadOnlyField.SetValue(Request.Form, false);

			if (WrapParams)
			{
				ReadOnlyField.SetValue(Request.Params, false);
			}
		}

		public void Dispose()
		{
			ReadOnlyField.SetValue(Request.Form, true);

			if (WrapParams)
			{
				ReadOnlyField.SetValue(Request.Params, true);
			}
		}
	}
}
