using System.Configuration;
using System.IdentityModel.Tokens;

namespace RentaRel.Identity.Provider.WebUI.MAIS.Validators
{
	/// <summary>
	/// Accepts only the single user name and password pair read from the ProviderVipUser and
	/// ProviderVipPassword app settings; any mismatch throws SecurityTokenException.
	/// </summary>
	public class CustomUserNameValidator : System.IdentityModel.Selectors.UserNamePasswordValidator
	{
		public override void Validate(string userName, string password)
		{
			string vipUser = ConfigurationManager.AppSettings["ProviderVipUser"];
			string vipPassword = ConfigurationManager.AppSettings["ProviderVipPassword"];

			// With either setting absent every caller is refused, so a null user name or password
			// can never match a null setting.
			if (vipUser == null || vipPassword == null)
			{
				throw new SecurityTokenException("Incorrect Username or Password");
			}

			if (userName != vipUser || password != vipPassword)
			{
				throw new SecurityTokenException("Incorrect Username or Password");
			}
		}
	}
}
