/*
 * Exposes the current ASP.NET session state through an interface, so callers can obtain it
 * indirectly.
 */
using System.Web;
using System.Web.SessionState;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.DataAccess
{
    public interface ISessionAccess
    {
       HttpSessionState Session { get; }
    }
}
