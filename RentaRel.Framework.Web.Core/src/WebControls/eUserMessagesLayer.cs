using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Komponent opcji prezentujących layera i metodę tworzącą go.
	/// </summary>
	public enum eUserMessagesLayer
	{
		/// <summary>
		/// Wyświetlony w layerze nowym.
		/// </summary>
		newLayer,
		/// <summary>
		/// Wyświetlony w layerze, w którym znajduje się komponent.
		/// </summary>
		documentLayer
	}
}
