/*
 * Contract with one method, HandleDataModificationEvent, which receives the FormViewer concerned.
 */
namespace RentaRel.BusinessPlatform.Forms.Web
{
    public interface IDataModificationHandler
    {
        void HandleDataModificationEvent(FormViewer a_viewer);
    }
}
