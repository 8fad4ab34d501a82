/*
 * Exposes ActivePanel as a settable int, inherited by IAccording.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
namespace RentaRel.Framework.Web.Core.WebControls 
{
    public interface IAccordingMethod
    {
        int ActivePanel { get; set; }
    }
}
