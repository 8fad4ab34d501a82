/*
 * Lets a signed-in user change their own password, either by posting the form or through a JSON
 * Api action. Both routes go through ChangePasswordBase. It checks that the confirmation matches,
 * asks the identity user manager to change the password, and writes the outcome to the
 * authentication audit log. On success the form route signs in again with the new password and
 * redirects home. On failure it adds each error to the operation messages. The sign-in and user
 * managers are taken from the OWIN context on first use and cached for the life of the controller
 * instance.
 */
namespace RentaRel.Framework.Mvc.Features.Account.ChangePassword
{
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;

    using Microsoft.AspNet.Identity;
    using Microsoft.AspNet.Identity.Owin;

    using RentaRel.Framework.Authorization.Providers.Base;

    using RentaRel.Framework.Mvc.Common.Log;
    using RentaRel.Framework.Mvc.Extensions;

    using RentaRel.Framework.Mvc.Features.Account.ChangePassword.ViewModels;

    using RentaRel.Framework.Mvc.Features.Home;
    using RentaRel.Framework.Mvc.Filters.Attributes;
    using RentaRel.Framework.Mvc.Helpers;
    using OperationsSummary = RentaRel.Framework.Mvc.Helpers.OperationsSummary;
    using MvcCodeRouting.Web.Mvc;

    public class ChangePasswordController : MvcController
    {
        #region protected properties

        /// <summary>
        /// Stays null until SignInManager is first read; after that the same instance serves the
        /// rest of the request.
        /// </summary>
        private SignInManager<BaseIdentityUser, string> m_signInManager;
        private UserManager<BaseIdentityUser> m_userManager;

        // ReSharper disable once MemberCanBePrivate.Global
        public SignInManager<BaseIdentityUser, string> SignInManager
        {
            get
            {
                // The assignment inside ?? stores the manager on the first call, so later reads
                // skip the OWIN lookup.
                return m_signInManager ?? (m_signInManager = OwinContext.Get<SignInManager<BaseIdentityUser, string>>());
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public UserManager<BaseIdentityUser, string> UserManager
        {
            get
            {
                return m_userManager ?? (m_userManager = OwinContext.Get<UserManager<BaseIdentityUser>>());
            }
        }

        #endregion protected properties

        [Authorize]
        [HttpGet]
        [NoValidateAntiForgeryToken]
        [DefaultAction]
        public ActionResult ChangePassword()
        {
            // Only adds a warning; the empty form is shown either way. The login form post sends
            // users flagged this way to an account/change-password path.
            if (User.HasCommonPassword)
            {
                OperationsSummary.ContextOperationMessages.AddWarning(Resources.Lang.YourPasswordIsACommonlyUsedPasswordChangeItToIncreaseTheSecurityOfYourAccount);
            }
            return View(new ChangePasswordViewModel());
        }

        [Authorize]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> ChangePassword(ChangePasswordViewModel changePasswordViewModel)
        {
            // Returning the posted model keeps the user's input alongside the validation messages.
            if (!ModelState.IsValid)
            {
                return View(changePasswordViewModel);
            }

            var result = await ChangePasswordBase(changePasswordViewModel);

            if (result.Succeeded)
            {
                // Signs in again with the new password, a persistent cookie and lockout counting
                // on. Its status is not checked, so the redirect below happens whatever it
                // returns.
                await SignInManager.PasswordSignInAsync(User.Name, changePasswordViewModel.NewPassword, true, true);

                OperationsSummary.ContextOperationMessages.AddInfo(Resources.Lang.PasswordHasBeenChanged);
                return RedirectToAction<HomeController>(x => x.Index());
            }

            foreach (var error in result.Errors)
            {
                OperationsSummary.ContextOperationMessages.AddError(error);
            }
            // A fresh model clears all three password fields; only the errors added above tell the
            // user what failed.
            return View(new ChangePasswordViewModel());
        }

        [HttpPost]
        [Authorize]
        [NoValidateAntiForgeryToken]
        public async Task<ActionResult> Api(ChangePasswordViewModel model)
        {
            if (!ModelState.IsValid)
            {
                // Flattens every model-state error into an IdentityResult, so JSON callers get the
                // same shape that ChangePasswordBase returns.
                return JsonApi(new IdentityResult(ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage)));
            }
            var result = await ChangePasswordBase(model);
            return JsonApi(result);
        }

        /// <summary>
        /// Shared by the form post and Api; it returns the result and leaves messages and redirects
        /// to the caller.
        /// </summary>
        private async Task<IdentityResult> ChangePasswordBase(ChangePasswordViewModel changePasswordViewModel)
        {
            IdentityResult result = null;
            // The account is found by the current principal's name.
            var user = UserManager.FindByName(User.Name);
            // string.Equals here is ordinal and case-sensitive. On a mismatch ChangePasswordAsync
            // is never called, so the current password is not checked in that case.
            if (changePasswordViewModel.NewPassword.Equals(changePasswordViewModel.ConfirmPassword))
            {
                result = await UserManager.ChangePasswordAsync(user.Id,
                    changePasswordViewModel.CurrentPassword, changePasswordViewModel.NewPassword);
            }
            else
            {
                result = new IdentityResult(new[] { Resources.Lang.PasswordsMismatch });
            }

            if (result.Succeeded)
            {
                // A successful change is written to the audit log as a password change with the
                // current session and roles.
                UserAuthenticationLog.OnSuccessfullChangePassword(user.UserName, OwinContext.Request.RemoteIpAddress, HttpContext.Session.SessionID, User.UserProvider, User.RolesWithProvider);
            }
            else
            {
                // Errors are joined with ";" into one log field, so errors "A" and "B" are logged
                // as "A;B".
                UserAuthenticationLog.OnUnsuccessChangePassword(user.UserName, string.Join(";", result.Errors),
                    OwinContext.Request.RemoteIpAddress, HttpContext.Session.SessionID, User.UserProvider,
                    User.RolesWithProvider);
            }
            return result;
        }
    }
}
