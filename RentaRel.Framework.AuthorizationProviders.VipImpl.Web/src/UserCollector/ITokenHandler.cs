/*
 * Exposes the content of a token as a read-only string.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector
{
    public interface ITokenHandler
    {
        string TokenContent { get; }
    }
}
