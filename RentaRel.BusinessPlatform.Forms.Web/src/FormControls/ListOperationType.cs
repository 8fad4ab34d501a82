/*
 * Names the two kinds of list change: adding and deleting an item.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {
    internal enum ListOperationType {
        ADD,
        DELETE
    }
}
