/*
 * Plain settable implementation of the new window open mode, holding the size and the open mode.
 */
namespace RentaRel.Framework.Menu.Logic
{
    public class OpenInNewWindowMode : IOpenInNewWindowMode
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public RentaRel.Framework.Menu.WebMenuItemOpenMode OpenMode { get; set; }
    }
}
