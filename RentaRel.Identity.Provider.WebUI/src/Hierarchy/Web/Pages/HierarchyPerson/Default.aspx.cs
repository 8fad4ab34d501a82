using System;
using System.Security.Permissions;
using RentaRel.Framework.Web;

namespace Hierarchy.Web.Pages.HierarchyPerson
{
	public partial class _default : BasePage
	{
		/// <summary>
		///  Inicjalizacja strony.
		/// </summary>
		[PrincipalPermission( SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT" )]
		[PrincipalPermission( SecurityAction.Demand, Role = "VIP_HUNT_EDT" )]
		protected void Page_Load( object sender, EventArgs e )
		{
			//Wyświetl błąd, jeżeli przekierował do strony z ustawioną sessją.
			if ( ( Session["ValidateRequestError"] != null ) )
			{
				// The two role demands combine as alternatives, so either role can open the page.
				// A stored error is shown once and then removed from the session.
				this.AddErrorMessage( Session["ValidateRequestError"].ToString() );
				Session.Remove( "ValidateRequestError" );
			}
		}
	}
}
