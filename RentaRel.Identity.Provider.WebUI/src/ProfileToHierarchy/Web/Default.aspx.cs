using System;
using System.Security.Permissions;
using RentaRel.Framework.Web;

namespace ProfileToHierarchy.Web
{
	public partial class _Default : BasePage
	{
		/// <summary>
		///  Inicjalizacja strony.
		/// </summary>
		[PrincipalPermission( SecurityAction.Demand, Role = "VIP_USER_EDT" )]
		protected void Page_Load( object sender, EventArgs e )
		{
			//Wyświetl błąd, jeżeli przekierował do strony z ustawioną sessją.
			if( Session["ValidateRequestError"] != null )
			{
				// The message is shown once and then removed from the session, so it does not come
				// back on the next load.
				this.AddErrorMessage( Session["ValidateRequestError"].ToString() );
				Session.Remove( "ValidateRequestError" );
			}
		}
	}
}
