/*
 * Holds only an open mode; the property type is fully qualified because this class shares the
 * enum's name.
 */
namespace RentaRel.Framework.Menu.Logic
{
    public class WebMenuItemOpenMode : IWebMenuItemOpenMode
    {
        public RentaRel.Framework.Menu.WebMenuItemOpenMode OpenMode { get; set; }
    }
}
