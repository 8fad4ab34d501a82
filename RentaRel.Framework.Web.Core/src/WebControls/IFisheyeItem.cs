/*
 * One fisheye entry: image source, link target, alternate text and caption, all strings.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IFisheyeItem
    {
        string ImageSrc { get; set; }

        string Href { get; set; }

        string AltText { get; set; }

        string Text { get; set; }
    }
}
