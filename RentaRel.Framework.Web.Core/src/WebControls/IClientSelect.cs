/*
 * Handles a client click given method and parent names, and sets the selected value.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IClientSelect
    {
        void ProcessClientClick(string a_strMethod, string a_strParent);

        void SetSelectedValue(string a_strSelecedValue);
    }
}
