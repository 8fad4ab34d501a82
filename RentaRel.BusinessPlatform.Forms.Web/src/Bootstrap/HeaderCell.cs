/*
 * Cell subtype that adds no behaviour beyond Cell's column rendering.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public class HeaderCell : Cell
    {

        public HeaderCell(): base()
        {
        }
    }
}
