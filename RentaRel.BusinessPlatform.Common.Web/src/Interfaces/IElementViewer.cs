using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    /// <summary>
    /// Control that shows one element, driven by navigation data.
    /// </summary>
    public interface IElementViewer
    {
        string Title { get; }

        /// <summary>
        /// Used to update element viewer with new navigation data.
        /// </summary>
        void DisplayElement(EventArgNavigation navigationData);

        /// <summary>
        /// Restores a state taken earlier by SnapshotState.
        /// </summary>
        void AdjustState(IElementState state);

        /// <summary>
        /// Captures state so it can later be passed back to AdjustState.
        /// </summary>
        IElementState SnapshotState();
    }
}
