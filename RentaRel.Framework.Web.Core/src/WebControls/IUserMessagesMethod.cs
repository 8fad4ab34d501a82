using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs metod dla kontrolki <see cref="IUserMessages" />.
	/// </summary>
	public interface IUserMessagesMethod
	{
		/// <summary>
		/// Adds the collected messages to the given page so they render with it; call it before the
		/// page renders.
		/// </summary>
		void AttachMessageToPage(Page a_oPage);
	}
}
