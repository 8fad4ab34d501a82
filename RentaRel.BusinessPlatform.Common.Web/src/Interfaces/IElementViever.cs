/*
 * Typed form of IElementViewer whose state and navigation data are narrowed to TS and TR; these
 * members sit beside the untyped ones of the base interface.
 */
using RentaRel.BusinessPlatform.Common.Navigation;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IElementViever<TR, TS> : IElementViewer where TR : EventArgNavigation where TS : IElementState
    {
        void AdjustState(TS state);

        TS SnapshotState();

        void DisplayElement(TR navigationData);
    }
}
