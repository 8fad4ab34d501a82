/*
 * A placeholder control that loads another page into a nested update panel on the client. OnInit
 * adds the panel. Render, when ShoudlRender is set and DefaultUrl yields a URL, registers a
 * start-up script that calls the panel's LoadPage with a link from the registered IAddressBuilder.
 * GetUrl decrypts the configured URL, appends SpMode=1 and encrypts it again. The nested Preview
 * class writes the client script for list-with-preview setups: a per-control script object and its
 * Show call, whose names must match.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.Framework;
using RentaRel.Framework.Mvc.Security;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    using Attributes;
    using ControlInterfaces;

    [ControlDefinition(typeof(AjaxPageLoaderControlDefinition))]
    public class WebAjaxControl : WebBaseControl, IAjaxControl
    {
        /// <summary>
        /// Created in OnInit; ValidClientId returns an empty string until then.
        /// </summary>
        private UpdatePanelControl m_ajaxContainerControl;

        public WebAjaxControl(AjaxPageLoaderControlDefinition a_controlDefinition):base(a_controlDefinition)
        {
            DefaultUrl = a_controlDefinition.DefaultUrl;
        }

        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            InitControls();
        }

        protected override void Render(HtmlTextWriter a_writer)
        {
            var url = GetUrl();

            // No script is registered when rendering is off or no URL resolves.
            if (ShoudlRender && !string.IsNullOrEmpty(url))
            {
                var link = CreateLink(url);
                AddLoadPageScript(link);
            }

            base.Render(a_writer);
        }

        private static string CreateLink(string url)
        {
            // Resolved from the ObjectBuilder container on each call.
            var addressService = ObjectBuilder.GetInstance<IAddressBuilder<RedirectionNavigationData>>();
            return addressService.GenerateLink(new RedirectionNavigationData(url));
        }

        private string GetUrl()
        {
            if (!DynamicValue.IsNullOrEmpty(DefaultUrl))
            {
                var defaultUrl = DefaultUrl.GetValue(this);

                if (!string.IsNullOrEmpty(defaultUrl))
                {
                    var url = UrlEncryptor.DecryptUrl(defaultUrl);
                    // Example: "/Orders/List" becomes "/Orders/List?SpMode=1", and "/List?id=5"
                    // becomes "/List?id=5&SpMode=1", before encryption.
                    return UrlEncryptor.EncryptUrl(url + (url.IndexOf('?') > -1 ? "&" : "?") + "SpMode=1");
                }
            }

            return null;
        }

        private void InitControls()
        {
            m_ajaxContainerControl = new UpdatePanelControl {IsNested = true};
            Controls.Add(m_ajaxContainerControl);
        }

        private void AddLoadPageScript(string url)
        {
            var controlClientId = m_ajaxContainerControl.ClientID;
            // Runs when the document is ready. It finds the panel by its id and data-nested
            // attribute, then calls LoadPage with the link.
            JsArgumentsHelper.AddSimpleJs(Page, "$(function() {$('#" + controlClientId + "[data-nested]')[0].LoadPage('" + url + "');});", true);
        }

        /// <summary>
        /// Intentionally empty, because the child panel is added in OnInit instead.
        /// </summary>
        protected override void FillControlCollection()
        {
        }

        public override string ValidClientId
        {
            get
            {
                return m_ajaxContainerControl?.ClientID ?? string.Empty;
            }
        }

        public DynamicValue<string> DefaultUrl { get; set; }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var record = base.GetCtlTreeRecord(a_referencedPaths);
            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { nameof(DefaultUrl), () => DefaultUrl?.GetValue(this) }
            });
            return record;
        }

        public static class Preview
        {
            /// <summary>
            /// Serves both as the client constructor called in the script and as the suffix of the
            /// script variable's name.
            /// </summary>
            private const string SCRIPT_NAME = "LWPW";

            public static void RegisterScript(WebBaseControl a_baseControl, IPreviewForm a_previewForm)
            {
                var urlService = ObjectBuilder.GetInstance<IAddressBuilder<ListWithPreviewHandlerNavigationData>>();
                var previewFormUrl = urlService.GenerateLink(new ListWithPreviewHandlerNavigationData
                {
                    FormId = a_previewForm.PreviewForm.GetValue(a_baseControl),
                    Mode = a_baseControl.ControlDisplayMode,
                    Async = true
                });

                var previewControlId = a_previewForm.PreviewControlName.GetValue(a_baseControl);

                // Example for ClientID "L1" and preview control "P": var
                // L1_LWPW=LWPW();L1_LWPW.Init('P','<url>','P<Name>','<list id>'). The last
                // argument is empty unless the control is a WebSubListControl.
                var script = string.Format(
                    "var {0}={4}();{0}.Init('{1}','{2}','{3}','{5}');", GetScriptId(a_baseControl),
                    previewControlId, previewFormUrl, previewControlId + a_baseControl.Name, SCRIPT_NAME, (a_baseControl as WebSubListControl)?.CustomListToDisplay.ClientID);

                // Registered under a key built from the control's client id.
                JsArgumentsHelper.AddSimpleJs(a_baseControl.Page, "PreviewWrapper" + a_baseControl.ClientID, script);
            }

            public static string GetShowFunction(System.Web.UI.Control a_control, object a_selectedId = null)
            {
                // Must receive the same control passed to RegisterScript so the variable names
                // match. With id 7 it yields L1_LWPW.Show([7]); otherwise it passes
                // this.selected().
                return GetScriptId(a_control) + ".Show(" + (a_selectedId == null ? "this.selected()" : "[" + a_selectedId + "]") + ");";
            }

            private static string GetScriptId(System.Web.UI.Control a_control)
            {
                return a_control.ClientID + "_" + SCRIPT_NAME;
            }
        }
    }
}
