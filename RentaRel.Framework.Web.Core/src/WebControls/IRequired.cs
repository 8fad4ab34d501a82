/*
 * Extends IRequiredMethod with a get-only IsRequired flag and a get-only control collection.
 */
using System.Web.UI;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IRequired
        : IRequiredMethod
    {
        bool IsRequired { get; }
		Collection<Control> RequiredControls { get; }
    }
}
