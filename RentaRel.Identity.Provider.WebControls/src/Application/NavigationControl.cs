/*
 * Hosts a step navigator for the application screens in a one-cell table and chooses its steps
 * from the current user's application constraints. When the user is constrained to exactly one
 * application, the search list is omitted and the first step opens that application for editing.
 * Otherwise the list comes first, followed by the edit step.
 */
#region

using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Application.Resources;

#endregion

namespace RentaRel.Identity.Provider.WebControls.Application
{
    [ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
    public class NavigationControl : WebControl, INamingContainer, IPageNavigator
    {
        #region Fields

        /// <summary>
        /// Created in the constructor and exposed through Navigator. CreateChildControls adds its
        /// steps.
        /// </summary>
        protected ControlNavigator _navigator;
        private int[] m_applications;

        #endregion

        #region Properties

        /// <summary>
        /// Application Ids the current user is constrained to, cached after the first successful
        /// read. When the user is not a UserInfo, this stays null.
        /// </summary>
        protected int[] Applications
        {
            get
            {
                if (this.m_applications == null)
                {
                    var t_user = AuthorizationProviderFactory.CurrentUser as UserInfo;
                    if (t_user != null)
                    {
                        this.m_applications = t_user.GetConstraintsApplications();
                    }
                }
                return this.m_applications;
            }
        }

        #endregion

        public NavigationControl()
        {
            this._navigator = new ControlNavigator();
            this._navigator.CreateAgrument4FirstControl += CreateAgrument4FirstControl;
        }

        /// <summary>
        /// Supplies the arguments for the navigator's first step. For example, constraints [7] give
        /// ID "7" with ApplicationEditable "true", which matches the edit step being first in that
        /// case. Null, [] or [3, 5] give empty arguments for the list step.
        /// </summary>
        private QueryArgNavigation CreateAgrument4FirstControl()
        {
            var t_arg = new QueryArgNavigation();
            if (Applications != null && Applications.Length == 1)
            {
                t_arg.Params.Add("ID", Applications[0].ToString());
                t_arg.Params.Add("ApplicationEditable", "true");
            }
            return t_arg;
        }

        #region Overrides of WebControl

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            {
                var t_Table = new Table { Width = Width, CellSpacing = 0, CellPadding = 0 };
                TableRow t_Row;
                TableCell t_Cell;
                t_Row = new TableRow();
                t_Cell = new TableCell {Width = new Unit(30, UnitType.Percentage)};
                t_Cell.Controls.Add(_navigator);
                // Uses the same exactly-one test as CreateAgrument4FirstControl, so the list is
                // skipped only when the edit step can start with a known id.
                if (this.Applications == null || this.Applications.Length != 1)
                {
                    this._navigator.NavigateControls.Add(
                            new VipNavigateControl<ApplicationSearch>(
                                    PolishResources.AppListNavigator));
                }
                _navigator.RemoveDataFromPrevPages = true;
                this._navigator.NavigateControls.Add(
                        new VipNavigateControl<ApplicationEdit>(
                                PolishResources.AppDetailsNavigator));
                t_Row.Cells.Add(t_Cell);
                t_Table.Rows.Add(t_Row);
                Controls.Add(t_Table);
            }
        }

        #endregion

        #region Implementation of IpageNavigator

        public INavigator Navigator
        {
            get { return _navigator; }
        }

        #endregion
    }
}
