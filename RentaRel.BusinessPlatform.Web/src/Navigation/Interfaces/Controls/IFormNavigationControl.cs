using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Forms.Web;

namespace RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls
{
    /// <summary>
    /// The documents-page control showing a form.
    /// </summary>
    public interface IFormNavigationControl : IBaseNavigationControl<FormNavigationData, FormViewer>
    {
    }
}
