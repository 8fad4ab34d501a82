/*
 * Web control that hosts a navigator stepping from the application list to the roles of a chosen
 * application. How many applications the current user is constrained to decides the first step.
 * With exactly one, the AppSearch list is left out, and the navigator's first-control handler
 * passes that application's Id with Editable set to true. Otherwise the list comes first and that
 * handler returns empty arguments. CreateChildControls places the navigator in a single table cell
 * and registers the steps.
 */
using System.Web.UI;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Web.Core;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;

namespace RentaRel.Identity.Provider.WebControls.Role.Application
{
	/// <summary>
	/// Summary description for AppNavigation.
	/// </summary>
	[ToolboxData("<{0}:NavigationControl runat=server></{0}:NavigationControl>")]
	public class AppNavigation : System.Web.UI.WebControls.WebControl, INamingContainer, IPageNavigator
	{
		/// <summary>
		/// Created in the constructor, so the first-control handler is attached before
		/// CreateChildControls builds any child controls.
		/// </summary>
		protected RentaRel.Framework.Web.Navigation.QueryNavigator.ControlNavigator m_navigator = null;
		private int[] m_applications;
		protected int[] Applications
		{
			get
			{
				// Resolved once per control instance and cached; stays null when the current user
				// is not a UserInfo.
				if(m_applications == null)
				{
					UserInfo user = AuthorizationProviderFactory.CurrentUser as UserInfo;
					if(user != null)
					{
						m_applications = user.GetConstraintsApplications();
					}
				}
				return m_applications;
			}
		}


		public AppNavigation()
		{
			m_navigator = new RentaRel.Framework.Web.Navigation.QueryNavigator.ControlNavigator();
			m_navigator.CreateAgrument4FirstControl += new RentaRel.Framework.Web.Navigation.QueryNavigator.ControlNavigator.CreateAgrument4FirstControlHandler( CreateAgrument4FirstControl );
		}

		private RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation CreateAgrument4FirstControl()
		{
			RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation arg = new RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation();
			// Example: constraints [7] give Id "7" and Editable "true"; [3, 5], an empty array or
			// null give an argument with no parameters.
			if( Applications != null && Applications.Length == 1 )
			{
				arg.Params.Add( "Id", Applications[0].ToString() );
				arg.Params.Add( "Editable", "true" );
			}
			return arg;
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls ();

			System.Web.UI.WebControls.Table  tb = new System.Web.UI.WebControls.Table();
			tb.Width = Width;
			tb.CellSpacing = 0;
			tb.CellPadding = 0;

			System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();

			System.Web.UI.WebControls.TableCell tc = new System.Web.UI.WebControls.TableCell();
			tc.Width = new System.Web.UI.WebControls.Unit( 30.0, System.Web.UI.WebControls.UnitType.Percentage );
			tc.Controls.Add( m_navigator );
			// Must match the test in CreateAgrument4FirstControl: only when the list step is
			// skipped does AppsRoles become the first navigate control, the one the prepared Id is
			// built for.
			if( Applications == null || Applications.Length != 1 )
				m_navigator.NavigateControls.Add( new VipNavigateControl<AppSearch>( Resources.PolishResources.AppListNavigator ));
				
			m_navigator.RemoveDataFromPrevPages = true;
			m_navigator.NavigateControls.Add( new VipNavigateControl<AppsRoles>( Resources.PolishResources.RoleToAppNavigator ));

			row.Cells.Add( tc );

			tb.Rows.Add( row );
			
			Controls.Add( tb );
		}

		public RentaRel.Framework.Web.Core.Navigation.INavigator Navigator
		{
			get { return m_navigator; }
		}
	}
}
