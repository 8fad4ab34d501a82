/*
 * Lists the states a form control can be in, including read-only and incorrect.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {

    public enum ControlState {
        NORMAL,
        READONLY,
        INCORRECT,
        READONLY_ICONRRECT
    }
}
