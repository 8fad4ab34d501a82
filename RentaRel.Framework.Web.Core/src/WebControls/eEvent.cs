/*
 * Two implicit values: CLICK is 0 and MOUSEOVER is 1.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum eEvent
    {
        CLICK,
        MOUSEOVER
    }
}
