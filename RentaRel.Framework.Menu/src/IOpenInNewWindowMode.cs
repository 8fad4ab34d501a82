/*
 * Open mode that also carries the width and height of the new window.
 */
namespace RentaRel.Framework.Menu
{
    public interface IOpenInNewWindowMode : IWebMenuItemOpenMode
    {
        int Width { get; set; }

        int Height { get; set; }
    }
}
