/*
 * Fisheye control settings: an item list, eType position, StartSize and EndSize ints, image type,
 * CSS class and Unit width and height.
 */
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IFisheye : IFisheyMethod
    {
        Collection<IFisheyeItem> Items { get; }

        eType Position { get; set; }

        int StartSize { get; set; }

        int EndSize { get; set; }

        string ImgType { get; set; }

        string CssClass { get; set; }

        Unit Width { get; set; }

        Unit Height { get; set; }

    }
}
