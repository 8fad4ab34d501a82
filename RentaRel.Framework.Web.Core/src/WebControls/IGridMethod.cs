using System;
using System.Device.Location;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Client method names and paging state of the grid.
    /// </summary>
    public interface IGridMethod
    {
        /// <summary>
        /// Names of the client functions to refresh, load and read the selected value.
        /// </summary>
        string ClientRefreshMethod { get; }

        string ClientLoadMethod { get; }

        string ClientSelectedValueMethod { get; }

        /// <summary>
        /// Name of sorting column
        /// </summary>
        string SortName { get; set; }

        /// <summary>
        /// Type of sroting: ascending or descending
        /// </summary>
        string SortOrder { get; set; }

        /// <summary>
        /// Null means no page or page size is set.
        /// </summary>
        int? CurrentPage { get; set; }

        int? RecordPerPage { get; set; }


    }
}
