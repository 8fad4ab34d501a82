/*
 * Defines the string constant USER_INFO, whose value equals its name.
 */
namespace RentaRel.Framework.AuthorizationProviders
{
  public class Consts
  {
    public const string USER_INFO = "USER_INFO";
  }
}
