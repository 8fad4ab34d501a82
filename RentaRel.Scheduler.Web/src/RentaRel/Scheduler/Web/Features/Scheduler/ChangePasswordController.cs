/*
 * Exposes the framework change-password controller, unchanged, within the scheduler feature
 * namespace.
 */
using RentaRel.Framework.Mvc.Features.Account.ChangePassword;

namespace RentaRel.Scheduler.Web.Features.Scheduler
{
    public class ChangePasswordController : Framework.Mvc.Features.Account.ChangePassword.ChangePasswordController
    {
    }
}
