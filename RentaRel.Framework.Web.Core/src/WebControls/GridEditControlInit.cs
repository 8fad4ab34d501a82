/*
 * Callback given a Control to set up; IGrid.EditControlInit holds one.
 */
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate void GridEditControlInit(Control a_update);
}
