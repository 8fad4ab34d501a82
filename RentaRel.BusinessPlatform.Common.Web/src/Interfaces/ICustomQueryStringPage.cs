using System.Collections.Specialized;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    /// <summary>
    /// Page whose query string might be replaced or extended.
    /// </summary>
    public interface ICustomQueryStringPage
    {
        /// <summary>
        /// Query string that should be used for further generation.
        /// </summary>
        NameValueCollection QueryString { get; }
    }
}
