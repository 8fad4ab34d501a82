/*
 * Declares the two kinds of navigation control, User and Custom, and the callback type that moves
 * to a control given by its index.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation
{
    public enum ControlType
    {
        User, Custom
    }

    public delegate void MoveToControlHandler(int controlIndex);
}
