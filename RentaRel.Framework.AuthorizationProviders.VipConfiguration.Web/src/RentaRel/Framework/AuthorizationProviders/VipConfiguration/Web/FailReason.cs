/*
 * Maps integer failure codes from token checks to messages. The codes are plain int constants, not
 * an enum, so any int can reach GetErrorMessage; codes 0 to 3 each return a Resource string and
 * anything else throws.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web
{
  using System;
  using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts;

  namespace Consts.NotAuthorize
  {

    public sealed class FailReason
	  {
		  public const int None = 0;
		  public const int TokenIsNull = 1;
		  public const int TokenIsEmpty = 2;
		  public const int TokenIsNotValid = 3;

		  private FailReason() { }
		  public static string GetErrorMessage(int a_nCode)
		  {
			  switch (a_nCode)
			  {
				  case FailReason.None:
					  return Resource.TokenIsValid;

				  case FailReason.TokenIsNull:
					  return Resource.TokenIsNull;

				  case FailReason.TokenIsEmpty:
					  return Resource.TokenIsEmpty;

				  case FailReason.TokenIsNotValid:
					  return Resource.TokenIsNotValid;

				  default:
					  // For code 7 this throws ArgumentException whose message is
					  // Resource.UnsupportedEnumValue followed by 7.
					  throw new ArgumentException(Resource.UnsupportedEnumValue + a_nCode);
			  }
		  }
	  }
  }

}
