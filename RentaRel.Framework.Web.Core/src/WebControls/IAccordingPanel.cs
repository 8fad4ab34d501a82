/*
 * Describes one panel: title, Url, client click script and Unit width and height.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IAccordingPanel
    {
        string Title { get; set; }
        
        string Url { get; set; }

        string OnClientClick { get; set; }

        Unit Height { get; set; }

        Unit Width { get; set; }
    }
}
