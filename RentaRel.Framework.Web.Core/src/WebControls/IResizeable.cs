/*
 * Resize settings on top of IResizeableMethod: an on/off switch, a handle direction from
 * eHandleType, animate and ghost flags, width and height limits, containment and border flags, and
 * three client script strings.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IResizeable
        : IResizeableMethod
    {
        bool Resizeable { get; set; }
        eHandleType Handle { get; set; }
        bool Animate { get; set; }
        bool Ghost { get; set; }
        int MinWidth { get; set; }
        int MaxWidth { get; set; }
        int MinHeight { get; set; }
        int MaxHeight { get; set; }
        bool ContainmentResizeParent { get; set; }
        bool ResizeBorder { get; set; }
        string OnStartResizeClient { get; set; }
        string OnResizeClient { get; set; }
        string OnStopResizeClient { get; set; }
    }
}
