/*
 * Renders a configured HTML fragment directly into the form, with no child controls and no
 * wrapping element, and reports the fragment's resolved value in the control-tree record.
 */
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using VTS2.Base.Data;
using System;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(HTMLControlDefinition))]
    public class WebHtmlControl : WebBaseControl, IHtmlControl
    {
        public WebHtmlControl(HTMLControlDefinition a_definition)
            : base(a_definition)
        {
            Html = a_definition.Html;
        }

        /// <summary>
        /// The control's own ClientID is used because it has no inner control to point at.
        /// </summary>
        public override string ValidClientId => ClientID;

        protected override void FillControlCollection()
        {
        }

        public DynamicValue<string> Html { get; set; }

        /// <summary>
        /// Replaces the default rendering entirely: the resolved fragment is written as markup, and
        /// nothing at all is output when Html is null, empty or default.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!DynamicValue.IsNullOrEmptyOrDefault(Html))
            {
                writer.Write(Html.GetValue(this));
            }
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            DataRecord res = base.GetCtlTreeRecord(a_referencedPaths);

            // The resolved Html is added as an extra entry on the record built by the base class.
            FillCtlTree(res, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                {"Html", () => Html?.GetValue(this)},
            });

            return res;
        }
    }
}
