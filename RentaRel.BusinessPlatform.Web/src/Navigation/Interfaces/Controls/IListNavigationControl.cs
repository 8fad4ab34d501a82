using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;

namespace RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls
{
    /// <summary>
    /// The documents-page control showing a list.
    /// </summary>
    public interface IListNavigationControl : IBaseNavigationControl<ListNavigationData, List>
    {
    }
}
