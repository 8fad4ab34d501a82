namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.LogOff
{

	/// <summary>
	/// Name of the logout page attribute and of the redirect-mode attribute read beside it.
	/// </summary>
	internal class Section
	{
		public const string NAME = "logoutPage";
		public const string REDIRECT_MODE_ATTRIBUTE = "redirect";
		private Section() { }
	}
	
	/// <summary>
	/// FORCE always redirects; IF-DEFINED redirects only when a page is configured.
	/// </summary>
	public sealed class RedirectMode
	{
		public const string FORCE = "FORCE";
		public const string IF_DEFINED = "IF-DEFINED";
		private RedirectMode() { }
	}
}
