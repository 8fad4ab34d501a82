using System;
using System.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    /// <summary>
    /// Object that can be styled
    /// </summary>
    public interface IStylableControl
    {
        /// <summary>
        /// Add css class to control
        /// </summary>
        /// <param name="className">Css class name</param>
        void AddClass(params string[] className);

        /// <summary>
        /// Remove css class from control
        /// </summary>
        /// <param name="className">Css class name</param>
        void RemoveClass(params string[] className);
    }
}
