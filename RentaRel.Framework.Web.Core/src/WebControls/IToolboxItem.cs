using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interjfejs itemu kontrolki wsparcia dla tworzenia zestawów narzędzi.
	/// </summary>
	public interface IToolboxItem
	{
		/// <summary>
		/// Path or address of the image drawn on the item's button.
		/// </summary>
		string ButtonImage
		{
			get;
			set;
		}

		Unit Width
		{
			get;
			set;
		}

		Unit Height
		{
			get;
			set;
		}

		Unit MinWidth
		{
			get;
			set;
		}

		Unit MinHeight
		{
			get;
			set;
		}
	}
}
