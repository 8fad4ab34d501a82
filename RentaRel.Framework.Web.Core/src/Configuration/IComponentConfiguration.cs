/*
 * Exposes one read-only configuration string, XUaCompatible, with no setter for callers.
 */
using System.Configuration;
using System.Web;


namespace RentaRel.Framework.Web.Core.Configuration
{
    public interface IComponentConfiguration
    {
        string XUaCompatible {get;}

    }
}
