/*
 * Decides from an MVC action descriptor whether that action counts as a business operation.
 */
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits  
{
    public interface IBusinessOperationFilter
    {
        bool IsBusinessOperation(ActionDescriptor actionDescriptor);
    }
}
