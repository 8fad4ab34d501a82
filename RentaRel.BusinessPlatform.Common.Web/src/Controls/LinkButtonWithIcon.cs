/*
 * Renders a link button whose text sits in a span, optionally followed by an image. At render time
 * its href can be rewritten to a postback carrying a destination container, to a script handler,
 * or to an inert link when disabled. Styling classes from DefaultClasses are applied before
 * rendering.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class LinkButtonWithIcon : LinkButton, IPartialRender
    {
        /// <summary>
        /// Lowercase attribute names, "href" and "onclick", used as keys into Attributes.
        /// </summary>
        private static string Href = HtmlTextWriterAttribute.Href.ToString().ToLower();
        private static string Onclick = HtmlTextWriterAttribute.Onclick.ToString().ToLower();
        
        public bool NewLine { get; set; }
        public Guid? IconId { get; set; }

        public bool ShoudlRender { get; set; } = true;

        public string LinkText { get; set; }

        public string DestinationContainerName { get; set; }

        public string JavaScriptHandler { get; set; }

        public StylesHelper.DefaultClasses DefaultClasses { get; set; } = StylesHelper.DefaultClasses.Button;

        public LinkButtonWithIcon()
        {
            this.EnableViewState = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Attributes["name"] = this.UniqueID;
            
            this.Attributes.Add("f", " ");
        }

        protected virtual void SetDefaultClasses()
        {
            StylesHelper.CorrectControlStyle(this, DefaultClasses, null);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(DestinationContainerName))
            {
                var options = GetPostBackOptions();
                // Every "')" in the postback reference gains an object { k: container } as an
                // extra argument, and the javascript: prefix is dropped. The void(...) wrapper
                // keeps the href from navigating to the call's result. For a reference ending in
                // '...','') with container 'grid', the result ends in '...','', { k: 'grid' }).
                string postBackStr = this.Page.ClientScript.GetPostBackEventReference(options, true)
                    .Replace("')", "', { k: '" + DestinationContainerName + "' })")
                    .Replace("javascript:", "");
                postBackStr = "javascript: void(" + postBackStr + ")";
                this.Attributes[Href] = postBackStr;

                this.Attributes.Data("dst", DestinationContainerName);
            }
            SetDefaultClasses();
            // LinkText wins over Text; once child controls exist, the base LinkButton renders them
            // instead of Text.
            this.Controls.Add(new LiteralControl("<span class='k-button-text'>" + (LinkText ?? Text) + "</span>"));
            if (IconId.HasValue)
            {
                var virtualPath = WebUtility.GetVirtualPathForImageId(IconId.Value);
                this.Controls.Add(new LiteralControl("<img align=\"absmiddle\" src=\"" + this.Page.ResolveUrl(virtualPath) + "\"/>"));
            }

            // Disabled takes precedence over JavaScriptHandler, and both replace any destination
            // href set above.
            if (!Enabled)
            {
                this.Attributes[Onclick] = "return false;";
                this.Attributes[Href] = "javascript:";
            }
            else if (!string.IsNullOrEmpty(JavaScriptHandler))
            {
                this.Attributes[Onclick] = null;
                this.Attributes[Href] = "javascript:" + JavaScriptHandler;
            }
            
            // same as plain link button
            base.Render(writer);
        }
    }
}
