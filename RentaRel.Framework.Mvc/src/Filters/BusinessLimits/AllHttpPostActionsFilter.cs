using System.Linq;
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Every action that accepts HTTP POST ([HttpPost] or [AcceptVerbs] with POST) is a business
    /// operation.
    /// </summary>
    public class AllHttpPostActionsFilter : IBusinessOperationFilter
    {
        public bool IsBusinessOperation(ActionDescriptor actionDescriptor)
        {
            return actionDescriptor.GetCustomAttributes(typeof(HttpPostAttribute), true).Any()
                   || actionDescriptor.GetCustomAttributes(typeof(AcceptVerbsAttribute), true)
                       .Cast<AcceptVerbsAttribute>()
                       .Any(a_attribute => a_attribute.Verbs.Contains("POST"));
        }
    }
}
