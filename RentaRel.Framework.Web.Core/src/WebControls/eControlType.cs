/*
 * Two implicit values: User is 0 and Custom is 1.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum eControlType
    {
        User,
        Custom
    }
}
