/*
 * Frame settings extending IVFrameMethod: loader-on-submit, create-on-start, resize-to-content and
 * scroll flags, a Url, text, a get-only style collection and a LogOnPage string.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki wykorzystującej Framing.
	/// </summary>
	public interface IVFrame
		: IVFrameMethod
	{
		bool ShowLoaderOnSubmit { get; set;}
		bool CreateFrameOnStart { get; set;}
		bool ResizeHeightToConntent { get; set;}
		bool ShowScroll { get; set;}
		Uri Url { get; set;}
		string Text { get; set;}
		CssStyleCollection Style { get;}
		string LogOnPage { get; set;}
	}
}
