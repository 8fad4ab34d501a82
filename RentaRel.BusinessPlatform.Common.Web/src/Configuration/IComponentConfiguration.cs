/*
 * Configuration exposing one read-only string, XUaCompatible.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    public interface IComponentConfiguration
    {
        string XUaCompatible { get;}
    }
}
