using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Iterfejs kontrolki Tab.
	/// </summary>
	public interface ITab
		: ITabMethod
	{
		/// <summary>
		/// Index of the selected tab in the tab collection.
		/// </summary>
		int Selected { get; set;}

		Unit Width { get; set;}

		Unit Height { get; set;}
	}
}
