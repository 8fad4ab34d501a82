/*
 * Exposes the framework's log-in controller under the Scheduler feature namespace, adding no
 * members of its own.
 */
namespace RentaRel.Scheduler.Web.Features.Scheduler
{  
    public class LogInController : RentaRel.Framework.Mvc.Features.Account.LogIn.LogInController
    {
    }
}
