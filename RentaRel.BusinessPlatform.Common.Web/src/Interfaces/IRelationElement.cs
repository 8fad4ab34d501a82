/*
 * Exposes DoubleClickControl, a System.Web.UI control belonging to a relation element.
 */
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IRelationElement
    {
        Control DoubleClickControl { get; }
    }
}
