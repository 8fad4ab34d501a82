/*
 * Settings for a collapsible panel group: sizing (Width, Height, FillSpace, AutoHeight) and
 * toggling (Collapsible, AlwaysOpen, Event, Behaviour). The active panel number is inherited from
 * IAccordingMethod.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IAccording : IAccordingMethod
    {
        bool AlwaysOpen { get; set; }
        bool FillSpace { get; set; }
        bool FillSpaceElement { get; set; }
        bool AutoHeight { get; set; }
        Unit Width { get; set; }
        Unit Height { get; set; }
        bool ClearStyle { get; set; }
        bool Collapsible { get; set; }
        eEvent Event { get; set; }
        eAccordingBehaviourType Behaviour { get; set; }
    }
}
