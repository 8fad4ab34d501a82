/*
 * Per-tab settings: a Uri, a title, width and height as Unit values, and visibility, all settable.
 */
using System;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs Tab'a kontrolki Tab.
	/// </summary>
	public interface ITabItem
	{
		Uri Url { get; set; }

		string Title { get; set; }

		Unit Width { get; set; }

		Unit Height { get; set; }

		bool Visible { get; set; }
	}
}
