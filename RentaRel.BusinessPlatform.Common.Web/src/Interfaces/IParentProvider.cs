/*
 * Exposes a parent control together with the parent's id, which is typed as object.
 */
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IParentProvider
    {
        object ParentId { get; }

        Control Parent { get; }
    }
}
