/*
 * Builds a web control that holds one ControlNavigator in a one-row, one-cell table and gives it
 * two steps: a role list step backed by RoleSearch and a role details step backed by RoleEdit. The
 * navigator is created in the constructor, so the Navigator property can return it before
 * CreateChildControls places it in the table and adds its steps.
 */
namespace RentaRel.Identity.Provider.WebControls.Role.Role
{
    using System.Web.UI;
    using RentaRel.Identity.Provider.WebControls.Common;
    using RentaRel.Framework.Web.Core;
    using RentaRel.Framework.Web.Core.Navigation;
    using RentaRel.Framework.Web.Navigation.QueryNavigator;
    using RentaRel.Identity.Provider.WebControls.Role.Resources;

    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class RoleNavigation : System.Web.UI.WebControls.WebControl, INamingContainer, IPageNavigator
    {
        #region Controls
        /// <summary>
        /// Created once per control instance. The same object goes into the child table and is
        /// returned by Navigator.
        /// </summary>
        protected ControlNavigator m_navigator;
        #endregion      

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RoleNavigation()
            :base()
        {
            m_navigator = new ControlNavigator();          
        }
        #endregion

        #region Public methods
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            System.Web.UI.WebControls.Table table = new System.Web.UI.WebControls.Table();
            // The table copies this control's Width, so the 30 percent cell below is measured
            // against that width.
            table.Width = Width;
            table.CellSpacing = 0;
            table.CellPadding = 0;


            System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
            System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
            cell.Width = new System.Web.UI.WebControls.Unit(30, System.Web.UI.WebControls.UnitType.Percentage);

            cell.Controls.Add(m_navigator);

            // The role list step is added before the role details step. RemoveDataFromPrevPages is
            // set between the two additions.
            m_navigator.NavigateControls.Add(new VipNavigateControl<RoleSearch>(PolishResources.RoleListNavigator));
            m_navigator.RemoveDataFromPrevPages = true;
            m_navigator.NavigateControls.Add(new VipNavigateControl<RoleEdit>(PolishResources.RoleDetailsNavigator));
            
            row.Cells.Add(cell);
            table.Rows.Add(row);

            Controls.Add(table);
        }        
        #endregion

        #region INavigator  interface
        /// <summary>
        /// Returns the navigator built in the constructor, even if CreateChildControls has not yet
        /// run and its steps are still empty.
        /// </summary>
        public Framework.Web.Core.Navigation.INavigator Navigator
        {
            get { return m_navigator; }
        } 
        #endregion
    }
}
