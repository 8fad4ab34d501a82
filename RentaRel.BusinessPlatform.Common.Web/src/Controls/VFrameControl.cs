using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1584,1711,1572,1581,1580
namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    /// <summary>
    /// Kontrolka analogiczna do IFrame
    /// </summary>
    public class VFrameControl : WebControl
    {
        /// <summary>
        /// Adres 
        /// </summary>
        public Uri Url { get; set; } = EmptyUrl;

        /// <summary>
        /// Zwraca adres pustej strony
        /// </summary>
        public static readonly Uri EmptyUrl = new Uri("about:blank");

        /// <summary>
        /// Kontener frame'a
        /// </summary>
        public string FrameContainer => this.ClientID + "Div";
        /// <summary>
        /// Atrybut informujący czy wysokość ma być dopasowana do zawartości frame'a po jej wczytaniu
        /// </summary>
        public bool ResizeHeightToConntent { get; set; } = true;

        /// <summary>
        /// Tekst przekazywany przy tworzeniu ramki
        /// </summary>        
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Określa, czy Frame ma wyświetlać scroll oraz ikonę.
        /// </summary>
        public bool ShowScroll { get; set; }

        /// <summary>
        /// Wskazuje czy ma być wyświetlane okno postepu w momencie postbacków wewnątrz
        /// frame'a
        /// </summary>
        public bool ShowLoaderOnSubmit { get; set; }

        /// <summary>
        /// Wskazuje czy frame jest utworzony na starcie, czy ma być utworzony dopiero w momencie 
        /// załadowania treści
        /// </summary>
        public bool CreateFrameOnStart { get; set; } = true;

        /// <summary>
        /// Adres strony logowania
        /// </summary>
        public string LogOnPage { get; set; } = "account/log-in";

        /// <summary>
        /// Rendering
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers",
            Justification = "Systemowo")]
        protected override void Render(HtmlTextWriter writer)
        {
            // The container ID matches FrameContainer (ClientID + "Div").
            writer.Write("<div  id=\"{0}Div\" style=\"{1}\"></div>", this.ClientID, Style.Value);
            writer.Write("<script type=\"text/javascript\">");
            writer.Write("LoginPage = \"{0}\";", LogOnPage);
            if(CreateFrameOnStart)
            {
                writer.Write("CreateVFrame(\"{0}Div\", \"{0}\", '{1}','{2}' );", this.ClientID, ShowScroll ? "true" : "false", Text);
                // Boolean flags are lowered to "true"/"false" because they are written as
                // JavaScript literals.
                writer.Write("InitlizeVFrame(\"{0}\", {1}, {2});", this.ClientID, ResizeHeightToConntent.ToString().ToLower(CultureInfo.CurrentCulture), ShowLoaderOnSubmit.ToString().ToLower(CultureInfo.CurrentCulture));
            }
            // Reference comparison: only the shared EmptyUrl instance is skipped; a new
            // "about:blank" Uri would still be loaded.
            if (Url != EmptyUrl)
            {
                writer.Write(GetChangePageScript(Url, null, ResizeHeightToConntent));
            }
            
            writer.Write("</script>");
        }

        
        private string GetChangePageScript(Uri url, string clientHeight, bool autoHeight)
        {
            // Without a height the script gets the JavaScript literal null instead of a quoted
            // string.
            string heightPostfix = !string.IsNullOrEmpty(clientHeight) ? "'" + clientHeight + "'" : "null";
            return string.Format("LoadPageFrame('{0}','{1}',{2},{3});", ClientID, url, heightPostfix, autoHeight.ToString().ToLower(CultureInfo.CurrentCulture));
        }
        
    }
}
