/*
 * Builds the navigation bar shared by the account and profile pages: a single-cell table holding a
 * ControlNavigator whose steps are, in order, account search, profile search and profile details.
 * The navigator is exposed through Navigator so pages can move between these steps. The steps are
 * only added in CreateChildControls, so they exist once child controls have been built.
 */
using System.Web.UI;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using System.Web.UI.WebControls;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using Unit = System.Web.UI.WebControls.Unit;

namespace RentaRel.Identity.Provider.WebControls.Role.Profile
{
   /// <summary>
   /// Control for navigation between account and profile pages
   /// </summary>
   [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
   public class ProfileNavigation : WebControl, INamingContainer, IPageNavigator
   {
      protected ControlNavigator m_navigator;

      public ProfileNavigation()
      {
         // Created in the constructor so Navigator returns the same instance before and after
         // child controls are built.
         m_navigator = new ControlNavigator();
      }

      protected override void CreateChildControls()
      {
         base.CreateChildControls();
         var table = new Table();
         // The table takes the width given to this control, and the navigator's cell gets 30% of
         // it.
         table.Width = Width;
         table.CellSpacing = 0;
         table.CellPadding = 0;

         TableRow outerRow;
         TableCell outerCell;
         outerRow = new TableRow();
         outerCell = new TableCell() {Width = new Unit(30, UnitType.Percentage)};
         outerCell.Controls.Add(m_navigator);
         m_navigator.NavigateControls.Add(new VipNavigateControl<AccountSearch>(PolishResources.AccountListNavigator));
         m_navigator.RemoveDataFromPrevPages = true;
         m_navigator.NavigateControls.Add(new VipNavigateControl<ProfileSearch>(PolishResources.ProfileListNavigator));
         m_navigator.RemoveDataFromPrevPages = true;
         // Under the key the profile list moves to.
         m_navigator.NavigateControls.Add(new VipNavigateControl<ProfileEdit>(PolishResources.ProfileDetailsNavigator) { Key = "ProfileDetails" });
         outerRow.Cells.Add(outerCell);
         table.Rows.Add(outerRow);

         Controls.Add(table);
      }

      public INavigator Navigator
      {
         // Hands out the internal navigator itself, so callers work on the same steps this control
         // renders.
         get { return m_navigator; }
      }
   }
}
