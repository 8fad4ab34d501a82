using System;
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs metod kontrolki opartych na wykorzystaniu Framingu.
	/// </summary>
	public interface IVFrameMethod
	{
		string FrameContainer { get; }

		/// <summary>
		/// Returns client script that loads the given address into the frame; the height overloads
		/// also set the frame height.
		/// </summary>
		string GetChangePageScript(Uri a_Url);

		string GetChangePageScript(Uri a_Url, string a_ClientHeight);

		string GetChangePageScript(Uri a_Url, string a_ClientHeight, bool a_AutoHeight);
	}
}
