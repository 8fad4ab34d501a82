/*
 * Takes the Control to check and returns a string; IValidator.Validate holds one.
 */
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate string ValidateHandler(Control a_oControl);
}
