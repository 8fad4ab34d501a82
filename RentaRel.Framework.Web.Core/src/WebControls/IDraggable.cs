/*
 * Drag settings: an on/off flag, opacity, helper, containment, mobility and revert choices, and
 * three client script hooks for start, drag and stop.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDraggable : IDraggableMethod
    {
        bool Draggable { get; set; }

        double Opacity { get; set; }

        eHelperType HelperType { get; set; }

        bool ContainmentDraggParent { get; set; }

        eMobilityType MobilityType { get; set; }

        eRevertType Revert { get; set; }

        string OnStartDragClient { get; set; }

        string OnDragClient { get; set; }

        string OnStopDragClient { get; set; }


    }
}
