using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.WebPages;
using RentaRel.Framework.Mvc.Features.Account.LogIn.ViewModels;
using RentaRel.Framework.Mvc.Helpers.OperationsSummary;
using RentaRel.Framework.Mvc.Localization;

namespace RentaRel.Framework.Mvc.Features.Account.LogIn.Views
{
    /// <summary>
    /// The log-in page, precompiled into this assembly, where the framework's precompiled view
    /// engine finds it. Its path is the one the view engines look up for the controller routed as
    /// LogIn (the scheduler site's LogInController). It shows the messages of the last attempt and
    /// posts the form back to the page's own address.
    /// </summary>
    [PageVirtualPath("~/Features/LogIn/Views/LogIn.cshtml")]
    public class LogInView : WebViewPage<LogInViewModel>
    {
        public override void Execute()
        {
            WriteLiteral("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\" />\n<title>Log in</title>\n</head>\n<body>\n<h1>Log in</h1>\n<ul>\n");
            foreach (var message in ContextOperationMessages.GetCurrentAndClear().Messages)
            {
                WriteLiteral("<li>");
                Write(message.Text);
                WriteLiteral("</li>\n");
            }
            WriteLiteral("</ul>\n");
            using (Html.BeginForm())
            {
                Write(Html.HiddenFor(m => m.RedirectTo));
                Write(Html.HiddenFor(m => m.EncodeParams));
                WriteLiteral("\n<p>");
                Write(Html.LabelFor(m => m.UserName));
                Write(Html.TextBoxFor(m => m.UserName));
                WriteLiteral("</p>\n<p>");
                Write(Html.LabelFor(m => m.Password));
                Write(Html.PasswordFor(m => m.Password));
                WriteLiteral("</p>\n<p>");
                Write(Html.LabelFor(m => m.Culture));
                Write(Html.DropDownListFor(m => m.Culture, new SelectList(LocalizationHelper.SupportedLanguages, "Culture", "Name")));
                WriteLiteral("</p>\n<p><input type=\"submit\" value=\"Log in\" /></p>\n");
            }
            WriteLiteral("\n</body>\n</html>\n");
        }
    }
}
