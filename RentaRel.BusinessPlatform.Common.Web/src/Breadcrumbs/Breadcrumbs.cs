/*
 * Builds the client-side breadcrumb setup for a WebForms page. Options live in Page.Items, so
 * every Breadcrumbs wrapper made for the same request reads and changes one shared options object.
 * SetupBreadcrumbs first rewrites the form action and browser address when the current element's
 * link differs from the request URL. It then serializes the options to JSON inside a header
 * script. Popup pages get NeutralBreadcrumbs, whose methods do nothing.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Breadcrumbs
{
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using DynamicValues;

    using Interfaces;

    using Navigation;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Resources;

    using Utility;

    using RentaRel.Framework.Mvc.Breadcrumbs;

    public static class BreadcrumbExtensions
    {
        public static IBreadcrumbs Breadcrumbs(this Page page)
        {
            // Any PopupKind greater than None counts as a popup, so breadcrumb calls made inside
            // popups have no effect.
            if (page is IVbpBasePage vbpPage && vbpPage.PopupKind > Navigation.Interfaces.PopupKind.None)
            {
                return new NeutralBreadcrumbs();
            }

            return new Breadcrumbs(page);
        }
    }

    class BreadcrumbOptions
    {
        /// <summary>
        /// JRaw values are written verbatim into the JSON, so UrlProvider and UrlModifier reach the
        /// client as JavaScript expressions rather than quoted strings.
        /// </summary>
        [JsonProperty("urlProvider")]
        public JRaw UrlProvider { get; set; }
        [JsonProperty("flags")]
        public HashSet<BreadcrumbFlag> Flags { get; set; } = new HashSet<BreadcrumbFlag>();
        [JsonProperty("urlModifier")]
        public JRaw UrlModifier { get; set; } = new JRaw("ArchITect.Breadcrumbs.modifyUrl");
        [JsonProperty("displayedBreadcrumbsLimit")]
        public int DisplayedBreadcrumbsLimit { get; set; } = 5;
    }

    public class Breadcrumbs : IBreadcrumbs
    {

        private readonly Page _page;
        private const string KeyOptions = "_breadcrumb_options_";
        internal BreadcrumbOptions Options
        {
            get
            {
                // The options are created lazily once per request, so calls made through separate
                // Breadcrumbs instances still add up.
                var options = _page.Items[KeyOptions] as BreadcrumbOptions;
                if (options == null)
                {
                    _page.Items[KeyOptions] = options = new BreadcrumbOptions();
                }

                return options;
            }
        }

        internal Breadcrumbs(Page page)
        {
            _page = page;
        }

        public void ReplaceElementId(object elementId)
        {
            // An elementId of 42 produces the raw expression
            // ArchITect.Breadcrumbs.urlProvider('42').
            Options.UrlProvider = new JRaw($"ArchITect.Breadcrumbs.urlProvider('{elementId}')");
        }

        public void AddFlags(params BreadcrumbFlag[] flags)
        {
            var list = Options.Flags;
            foreach (var flag in flags)
            {
                // Flags is a HashSet, so adding a flag that is already present leaves the set
                // unchanged.
                list.Add(flag);
            }
        }

        public void RemoveFlags(params BreadcrumbFlag[] flags)
        {
            var list = Options.Flags;
            foreach (var flag in flags)
            {
                // Removing a flag that is absent is a no-op.
                list.Remove(flag);
            }
        }

        public void SetupBreadcrumbs()
        {
            // The address is replaced before the options are serialized, and the setup script is
            // registered as a header script.
            ReplaceAddress();
            JsArgumentsHelper.AddHeaderScript(_page, $"Mvc.Web.Breadcrumbs.manager.setup({JsonConvert.SerializeObject(Options)}).init()");
        }

        private void ReplaceAddress()
        {
            if (!(_page is IVBPNavigationPage vbpPage))
            {
                return;
            }
            // The current control's NavigatorCurrentUrl takes precedence; only when it is null is
            // a link generated from the navigation data.
            var link = vbpPage.CurrentControl?.NavigatorCurrentUrl ?? GetLink(vbpPage.CurrentNavigationData);
            if (!string.IsNullOrEmpty(link) && _page.Request.RawUrl != link)
            {
                // Pointing the form action at the link makes later postbacks target that URL,
                // while replaceAddress updates the browser address with the JavaScript-encoded
                // link.
                _page.Form.Action = link;
                JsArgumentsHelper.AddSimpleJs(_page, $"ArchITect.Breadcrumbs.replaceAddress('{HttpUtility.JavaScriptStringEncode(link)}')");                
            }            
        }

        private static string GetLink(object navigationData)
        {
            // The dynamic cast picks the GenerateElementLink overload from the runtime type of the
            // navigation data.
            return NavigationManager.GenerateElementLink((dynamic)navigationData);
        }

        public static void AddPending(WebControl control)
        {
            // Marks the control through the Data attribute helper with key breadcrumb-add and
            // value pending.
            control.Attributes.Data("breadcrumb-add", "pending");
        }
    }

    public class NeutralBreadcrumbs : IBreadcrumbs
    {

        /// <summary>
        /// The internal constructor leaves the Breadcrumbs page extension as the way code outside
        /// the assembly obtains an instance.
        /// </summary>
        internal NeutralBreadcrumbs()
        {
        }

        public void AddFlags(params BreadcrumbFlag[] flags)
        {
        }

        public void RemoveFlags(params BreadcrumbFlag[] flags)
        {
        }

        public void ReplaceElementId(object elementId)
        {
        }

        public void SetupBreadcrumbs()
        {
        }
    }
}
