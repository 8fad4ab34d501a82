/*
 * Delegate shape for calling a member on a target object with an array of arguments and returning
 * the result as object.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
    public delegate object FastInvokeHandler(object target, object[] paramters);
}
