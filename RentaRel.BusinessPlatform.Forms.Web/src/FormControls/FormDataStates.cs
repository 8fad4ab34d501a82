/*
 * Stages a form's data can reach; Undefined is the zero value and the default.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {
    public enum FormDataStates {
        Undefined,
        DataLoaded,
        DataSetted,
        DataSaved
    }
}
