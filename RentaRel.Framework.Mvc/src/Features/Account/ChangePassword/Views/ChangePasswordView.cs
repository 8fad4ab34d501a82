using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.WebPages;
using RentaRel.Framework.Mvc.Features.Account.ChangePassword.ViewModels;
using RentaRel.Framework.Mvc.Helpers.OperationsSummary;

namespace RentaRel.Framework.Mvc.Features.Account.ChangePassword.Views
{
    /// <summary>
    /// The change-password page, precompiled into this assembly, where the framework's precompiled
    /// view engine finds it. Its path is the one the view engines look up for the controller routed
    /// as ChangePassword (the scheduler site's ChangePasswordController). It shows the form's
    /// validation errors and the messages of the last change, and posts the form with its
    /// anti-forgery token back to the page's own address.
    /// </summary>
    [PageVirtualPath("~/Features/ChangePassword/Views/ChangePassword.cshtml")]
    public class ChangePasswordView : WebViewPage<ChangePasswordViewModel>
    {
        public override void Execute()
        {
            WriteLiteral("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\" />\n<title>Change password</title>\n</head>\n<body>\n<h1>Change password</h1>\n<ul>\n");
            foreach (var message in ContextOperationMessages.GetCurrentAndClear().Messages)
            {
                WriteLiteral("<li>");
                Write(message.Text);
                WriteLiteral("</li>\n");
            }
            WriteLiteral("</ul>\n");
            using (Html.BeginForm())
            {
                Write(Html.AntiForgeryToken());
                Write(Html.ValidationSummary());
                WriteLiteral("\n<p>");
                Write(Html.LabelFor(m => m.CurrentPassword));
                Write(Html.PasswordFor(m => m.CurrentPassword));
                WriteLiteral("</p>\n<p>");
                Write(Html.LabelFor(m => m.NewPassword));
                Write(Html.PasswordFor(m => m.NewPassword));
                WriteLiteral("</p>\n<p>");
                Write(Html.LabelFor(m => m.ConfirmPassword));
                Write(Html.PasswordFor(m => m.ConfirmPassword));
                WriteLiteral("</p>\n<p><input type=\"submit\" value=\"Change password\" /></p>\n");
            }
            WriteLiteral("\n</body>\n</html>\n");
        }
    }
}
