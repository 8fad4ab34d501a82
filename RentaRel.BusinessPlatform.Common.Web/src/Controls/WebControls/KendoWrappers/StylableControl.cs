/*
 * Base text box that collects CSS classes in a set and merges them into CssClass at render time,
 * then has StylesHelper adjust the styling by parent control type. Render marks a disabled
 * control, applies the styles, writes the tags only when ShouldRenderTags allows, writes encoded
 * multiline text and then any child controls. OnInit turns view state off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public abstract class StylableControl : TextBox, IStylableControl, INamingContainer
    {
        public const string DisabledClass = "k-state-disabled";

        public const string IncorrectClass = "k-invalid";

        /// <summary>
        /// A set, so adding the same class twice has no further effect.
        /// </summary>
        private readonly HashSet<string> _cssClasses = new HashSet<string>();

        private Type _parentControlType = null;

        protected virtual bool ShouldRenderTags => true;

        public void AddClass(params string[] className)
        {
            if (className != null)
            {
                // Null or whitespace names are skipped.
                foreach (var @class in className.Where(@class => !string.IsNullOrWhiteSpace(@class)))
                {
                    _cssClasses.Add(@class);
                }
            }
        }

        public void RemoveClass(params string[] className)
        {
            // A null array is ignored. Classes already merged into CssClass by SetStyles are not
            // removed from it.
            className?.ToList().ForEach(@class => _cssClasses.Remove(@class));
        }

        public StylableControl SetAsIncorrect()
        {
            AddClass(IncorrectClass);
            return this;
        }

        public StylableControl SetAsDisabled()
        {
            AddClass(DisabledClass);
            return this;
        }

        public StylableControl SetAsReadOnlyIncorrect()
        {
            AddClass(DisabledClass, IncorrectClass);
            return this;
        }

        protected override void OnInit(EventArgs e)
        {
            EnableViewState = false;
            base.OnInit(e);
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (ShouldRenderTags)
            {
                base.RenderBeginTag(writer);
            }
        }

        public virtual void SetStyles()
        {
            // Appends to the current CssClass on each call, so "a" with the set {b} gives "a b",
            // and calling it again repeats b.
            CssClass = (CssClass + " " + string.Join(" ", _cssClasses)).Trim();
            // A type set through SetParentControlType takes precedence; otherwise the type of the
            // actual parent is used.
            StylesHelper.CorrectControlStyle(this, StylesHelper.DefaultClasses.Unset, _parentControlType ?? Parent.GetType());
        }

        public void SetParentControlType(Type a_type)
        {
            this._parentControlType = a_type;
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (ShouldRenderTags)
            {
                base.RenderEndTag(writer);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Adds the disabled class before SetStyles merges the classes.
            if (!Enabled)
            {
                SetAsDisabled();
            }

            SetStyles();

            RenderBeginTag(writer);

            if (TextMode == TextBoxMode.MultiLine)
            {
                // The leading newline protects the first line of text, because HTML drops a
                // newline that directly follows a textarea's opening tag.
                HttpUtility.HtmlEncode(Environment.NewLine + Text, writer);
            }

            RenderEndTag(writer);

            // Children are written after the end tag, outside the element.
            if (Controls.Count > 0)
            {
                RenderChildren(writer);
            }
        }
    }
}
