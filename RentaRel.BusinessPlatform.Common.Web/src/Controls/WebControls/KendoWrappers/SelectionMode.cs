/*
 * Whether a wrapped control allows one item or several to be selected.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public enum SelectionMode
    {
        Single, Multiple
    }
}
