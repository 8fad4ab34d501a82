using RentaRel.Framework.Menu.Contracts;

namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Tryb działania po kliknięciu w element menu.
    /// </summary>
    public enum WebMenuItemMode
    {
        Url,
        JavaScript
    }

    public interface IWebMenuItem : IMenuItem
    {
        /// <summary>
        /// Structured data for the item's URL, alongside the plain Url string.
        /// </summary>
        IWebMenuItemUrlData UrlData { get; set; }

        string Url { get; set; }

        /// <summary>
        /// Okreslenie trybu otwarcia okna po kliknieciu na element Menu.
        /// </summary>
        /// <seealso cref="IWebMenuItemOpenMode"/>
        IWebMenuItemOpenMode UrlOpenMode { get; set; }

        /// <summary>
        /// Selects whether a click uses Url together with UrlOpenMode, or runs JavascriptCommand.
        /// </summary>
        WebMenuItemMode Mode { get; set; }

        string JavascriptCommand { get; set; }
    }
}
