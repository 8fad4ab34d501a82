/*
 * Fills a navigation control's assembly, type name and key from the type argument T, and sets the
 * given title.
 */
using RentaRel.Framework.Web.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.Common
{
	public class VipNavigateControl<T> : NavigateControl
	{
		public VipNavigateControl(string title)
		{
			var type = typeof(T);
			Assembly = type.Assembly.FullName;
			TypeName = type.FullName;
			Key = type.Name;
			Title = title;
		}
	}
}
