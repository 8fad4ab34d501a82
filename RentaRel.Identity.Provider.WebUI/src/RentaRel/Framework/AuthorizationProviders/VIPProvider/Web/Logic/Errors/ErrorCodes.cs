/*
 * Maps the short error codes carried in the redirect form to localised description texts from the
 * resources class of the same name. RequestTokenException uses this to build its message. Any code
 * that is not one of the listed constants, including null, gets the unhandled-error text.
 */
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;
using RentaRel.Identity.Provider.WebUI.MAIS.Resources;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Errors;

/// <summary>
/// Error code messages used in redirect form when an error occurred. 
/// </summary>
public static class ErrorCodes
{
	public const string SAMLRequestTokenIsNull = "01";
	public const string SAMLRequestTokenHasWrongFormat = "02";
	public const string SAMLRequestTokenHasInvalidAddress = "03";
	public const string UnhandledError = "255";


	public static string GetErrorCodeDescription(string a_ErrorCode)
	{
		string ret = null;

		switch (a_ErrorCode)
		{
			case SAMLRequestTokenIsNull:
				// Fully qualified, because inside this class the bare name ErrorCodes would refer
				// to the class itself rather than the resources.
				ret = RentaRel.Identity.Provider.WebUI.MAIS.Resources.ErrorCodes.SAMLRequestTokenIsNull;
				break;
			case SAMLRequestTokenHasWrongFormat:
				ret = RentaRel.Identity.Provider.WebUI.MAIS.Resources.ErrorCodes.SAMLRequestTokenHasWrongFormat;
				break;
			case SAMLRequestTokenHasInvalidAddress:
				ret = RentaRel.Identity.Provider.WebUI.MAIS.Resources.ErrorCodes.SAMLRequestTokenHasInvalidAddress;
				break;
			case UnhandledError:
			// Unknown codes fall through to here too, for example "04" or null.
			default:
				ret = RentaRel.Identity.Provider.WebUI.MAIS.Resources.ErrorCodes.UnhandledError;
				break;
		}

		return ret;
	}
}
