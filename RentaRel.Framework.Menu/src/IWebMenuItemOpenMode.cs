namespace RentaRel.Framework.Menu 
{    
    /// <summary>
    /// Implementations may add settings that apply to a particular mode, such as window size.
    /// </summary>
    public interface IWebMenuItemOpenMode
    {
        WebMenuItemOpenMode OpenMode { get; set; }
    }

	/// <summary>
    /// Wyliczenie określające moliwe akcje po naciśnięciu klawisza na stronie WEB
	/// </summary>    
    public enum WebMenuItemOpenMode
    {
        /// <summary>
        /// Otwórz w oknie modalnym.
        /// </summary>
        OpenInIFrame,
        /// <summary>
        /// Podmień zawartość strony.
        /// </summary>
        ReloadPage,
        /// <summary>
        /// Kliknięcie w Web MenuItem powoduje otwarcie nowego okna
        /// </summary>
        NewWindow,
        /// <summary>
        /// Otwiera nową zakładkę.
        /// </summary>
        NewTab,
        /// <summary>
        /// Kliknięcie w Web MenuItem powoduje otwarcie nowego okna, które jest wyświetlane jako dialog jQuery UI
        /// </summary>
        JQueryDialog
    }    
}
