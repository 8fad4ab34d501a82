using System.Web.UI.HtmlControls;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    /// <summary>
    /// Base master interface.
    /// </summary>
    public interface IBaseMaster
    {
        /// <summary>
        /// HtmlGenericControl encapsulation body tag
        /// </summary>
        HtmlGenericControl Body { get; }
    }
}
