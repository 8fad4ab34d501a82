/*
 * Builds a DynamicContext for a form from the calling control and an element; the second overload
 * takes the form element and the data element as separate arguments.
 */
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Web.ExecutionContext
{
    public interface IFormContextFactory
    {
        DynamicContext CreateFormContext(object a_callingControl, object a_element);

        DynamicContext CreateFormContext(object a_callingControl, object a_formElement, object a_dataElement);
    }
}
