/*
 * A web control that hosts the ControlNavigator for the hierarchy-to-application pages and
 * registers the page sequence. If the current user is limited to exactly one application, the
 * application search page is left out. The edit page then becomes the first control and receives
 * that application's ID and a "Show" flag, which opens it without editing buttons. The navigator's
 * move callbacks return the Key of the argument they receive, so each page picks its own target by
 * setting Key.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;

using Navigator = RentaRel.Framework.Web.Navigation.QueryNavigator.ControlNavigator;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Resources;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.StateItems;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy;

namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration
{
    public class NavigationControl : WebControl, INamingContainer, IPageNavigator
    {
        #region Properties

        protected readonly Navigator _navigator;

        /// <summary>
        /// Null means "not loaded yet". For a user who is not a UserInfo, the lookup is retried on
        /// every access because the value stays null.
        /// </summary>
        private int[] m_applications;
        /// <summary>
        /// Loaded lazily and then cached per instance. Stays null when the current user is not a
        /// UserInfo.
        /// </summary>
        protected int[] Applications
        {
            get
            {
                if (m_applications == null)
                {
                    UserInfo currUser = AuthorizationProviderFactory.CurrentUser as UserInfo;
                    if (currUser != null)
                    {
                        m_applications = currUser.GetConstraintsApplications();
                    }
                }

                return m_applications;
            }
        }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationControl"/> class.
        /// </summary>
        public NavigationControl()
        {
            _navigator = new Navigator();

            // These three handlers must be attached before the navigator is added and used in
            // CreateChildControls.
            _navigator.CreateAgrument4FirstControl += CreateAgrument4FirstControl;
            _navigator.MoveTo += MoveTo;
            _navigator.MovePrev += MovePrev;
        }

        /// <summary>
        /// Moves back.
        /// </summary>
        /// <param name="a_nCurrIndx">The current page index.</param>
        /// <param name="a_curJS">The current page VarArg by Name of the Record.</param>
        /// <returns></returns>
        private static string MovePrev(string a_nCurrIndx, ref QueryArgNavigation a_curJS)
        {
            // Ignores the index and returns the Key set by the caller, e.g. "ApplicationSearch"
            // from the edit page's Back button.
            return a_curJS.Key;
        }

        /// <summary>
        /// Moves to.
        /// </summary>
        /// <param name="a_strKey">The str key.</param>
        /// <param name="a_curJS">The current page VarArg by Name of the Record.</param>
        /// <returns></returns>
        private static string MoveTo(string a_strKey, ref QueryArgNavigation a_curJS)
        {
            // Like MovePrev, the target is whatever Key the calling page put into the argument.
            return a_curJS.Key;
        }

        /// <summary>
        /// The same "exactly one application" test is used in CreateChildControls. That test also
        /// makes HierarchyToApplicationEdit the first registered control, so these arguments always
        /// reach the edit page. For other users the argument is empty, and the search page starts
        /// with no parameters.
        /// </summary>
        private QueryArgNavigation CreateAgrument4FirstControl()
        {
            var argNav = new QueryArgNavigation();
            if (Applications != null && Applications.Length == 1)
            {
                argNav.Params.Add("ApplicationID", Applications[0].ToString());
                argNav.Params.Add("Show", "");
            }
            return argNav;
        }

        #region Overrides

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Table T = new Table();
            T.Width = Width;
            T.CellSpacing = 0;
            T.CellPadding = 0;
            TableRow TR = new TableRow();
            TableCell TC = new TableCell();
            TC.Width = new Unit(30, UnitType.Percentage);
            TC.Controls.Add(_navigator);

            // The order of registration decides which control is first. The search page is
            // registered only when the user has no application list or more than one entry.
            if (Applications == null || Applications.Length != 1)
            {
                _navigator.NavigateControls.Add(new VipNavigateControl<ApplicationSearch>(PolishResources.AppListNavigator));
            }
            _navigator.NavigateControls.Add(new VipNavigateControl<HierarchyToApplicationEdit>(PolishResources.HierarchyToAppNavigator));
            _navigator.NavigateControls.Add(new VipNavigateControl<RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy.HierarchyUnitSearch>(PolishResources.HierarchyListNavigator));
            _navigator.NavigateControls.Add(new VipNavigateControl<RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy.HierarchyPersonSearch>(PolishResources.HierarchyListNavigator));
            _navigator.NavigateControls.Add(new VipNavigateControl<RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy.HierarchyUnitView>(PolishResources.UnitHierarchy));
            _navigator.NavigateControls.Add(new VipNavigateControl<RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy.HierarchyPersonView>(PolishResources.PersonHierarchy));

            _navigator.RemoveDataFromPrevPages = true;
            TR.Cells.Add(TC);
            T.Rows.Add(TR);
            this.Controls.Add(T);
        }

        #endregion Overrides

        /// <summary>
        /// Exposes the hosted navigator to satisfy IPageNavigator.
        /// </summary>
        public INavigator Navigator
        {
            get { return _navigator; }
        }
    }
}
