/*
 * Hosts a ControlNavigator in a one-cell table and registers a single navigable entry for the
 * ChangePassword control, titled from the resources. The same navigator is exposed through
 * IPageNavigator so the page can drive it.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls
{
	public class ChangePasswordNavigation : WebControl, INamingContainer, IPageNavigator
	{
		#region Protected Variables

		/// <summary>
		/// Created in the constructor so that Navigator returns it even before the child controls
		/// exist.
		/// </summary>
		protected ControlNavigator _navigator;

		#endregion //Protected Variables


		#region Constructor

		public ChangePasswordNavigation()
		{
			_navigator = new ControlNavigator();
		}

		#endregion //Constructor


		#region Protected Methods

		/// <summary>
		/// The entry is added each time child controls are created. The table inherits this
		/// control's Width, and the cell takes 30% of it.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			var table = new Table
			{
				Width = Width,
				CellSpacing = 0,
				CellPadding = 0
			};
			var row = new TableRow();

			var cell = new TableCell { Width = new Unit(30, UnitType.Percentage) };
			cell.Controls.Add(_navigator);
			_navigator.NavigateControls.Add(new VipNavigateControl<ChangePassword>(PolishResources.ChangePassword));
			row.Cells.Add(cell);
			table.Rows.Add(row);

			Controls.Add(table);
		}
		#endregion //Protected Methods


		#region IPageNavigator Members

		public INavigator Navigator
		{
			get
			{
				return _navigator;
			}
		}

		#endregion
	}
}
