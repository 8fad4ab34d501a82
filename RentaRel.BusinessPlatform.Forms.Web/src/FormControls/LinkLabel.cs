/*
 * Renders one LinkButtonWithIcon anchor whose text and client-side onclick script are worked out
 * at pre-render from the definition and from a value read through the DataSource path. The
 * constructor copies Code, DataSource, LinkText and TabOrder from the LinkDefinition.
 * FillControlCollection must create the inner link before ValidClientId, CssClass,
 * SetControlVisibility or GetTabOrderSortedControlIds run, because each of them reads m_lbLink.
 * OnPreRender formats Code with the data value as argument {0}. It uses the data value as the text
 * when the configured text is blank or the literal "Hyperlink".
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Controls;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    using System;
    using System.Collections.Generic;

    using Attributes;

    using Common.DynamicValues;
    using Common.Navigation;
    using Common.Navigation.Interfaces;
    using Common.Utility;

    using ControlInterfaces.AdditionalInterfaces;

    using Framework;

    using Framework.Mvc.Security;

    /// <summary>
    ///     Control for Reference type of the field
    /// </summary>
    [ControlDefinitionAttribute(typeof(LinkDefinition))]
    public class LinkLabel : WebBaseControl, ILinkDefinition
    {
        /// <summary>
        ///     Link control object
        /// </summary>
        private WebControl m_lbLink;

        /// <summary>
        ///     Initialize data according to the XmlFormElement object
        /// </summary>
        public LinkLabel(LinkDefinition a_boFieldClientLink)
            : base(a_boFieldClientLink)
        {
            Code = a_boFieldClientLink.Code;
            DataSource = a_boFieldClientLink.DataSource;
            LinkText = a_boFieldClientLink.LinkText;
            TabOrder = a_boFieldClientLink.TabOrder;
        }

        protected override void Accept(IControlVisitor a_visitor)
        {
            a_visitor.Visit(this);
        }

        public string Code { get; set; }

        public VtsPathWrapper DataSource { get; set; }

        public DynamicValue<string> LinkText { get; set; }

        public int TabOrder { get; set; }

        /// <summary>
        /// Reads the inner link, so it works only after FillControlCollection has created it.
        /// </summary>
        public override string ValidClientId => m_lbLink.ClientID;

        /// <summary>
        /// Delegates to the inner link rather than to this wrapper, under the same ordering rule as
        /// ValidClientId.
        /// </summary>
        public override string CssClass
        {
            get { return m_lbLink.CssClass; }
            set { m_lbLink.CssClass = value; }
        }

        /// <summary>
        /// Helps set control visibility
        /// </summary>
        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, m_lbLink);
        }

        protected override void FillControlCollection()
        {
            m_lbLink = new LinkButtonWithIcon { DefaultClasses = StylesHelper.DefaultClasses.None };
            Controls.Add(m_lbLink);
            // Lets long data-driven text wrap inside the link instead of overflowing its cell.
            m_lbLink.Style["word-wrap"] = "break-word";
            // Gives the anchor a placeholder href. The action comes from the onClick script added
            // in OnPreRender.
            m_lbLink.Attributes["href"] = "#";
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            // Resolves the value relative to the parent container. It may be null, which disables
            // both the formatting of Code and the text fallback below.
            var dataSourceValue = DataAccess.GetDescendant<object>(this, DataSource, ParentContainer);
            // If Code or the value is null, Code is used as it is. Otherwise the value fills {0}:
            // Code "open('{0}')" with value O'Neil becomes open('O\'Neil'). Literal braces in Code
            // must be doubled, or string.Format throws.
            string code = dataSourceValue == null || this.Code == null ? this.Code : string.Format(this.Code, GetScriptArgument(dataSourceValue));

            var value = LinkText.GetValue(this);
            // The literal "Hyperlink" counts as unset text. If the data value is also null, the
            // blank or placeholder text stays.
            if (string.IsNullOrWhiteSpace(value) || value.Equals("Hyperlink"))
            {
                if (dataSourceValue != null)
                {
                    value = Convert.ToString(dataSourceValue);
                }
            }

            // Text is assigned only when the inner control exposes IButtonControl.
            if (m_lbLink is IButtonControl textLinkBase)
            {
                textLinkBase.Text = value;
            }

            // With no Code, no onClick attribute is written at all.
            if (code != null)
            {
                m_lbLink.Attributes["onClick"] = code;
            }
        }

        /// <summary>
        /// The inner link is the only focusable element, so it alone takes part in tab ordering.
        /// </summary>
        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string> { m_lbLink.ClientID };
        }

        /// <summary>
        /// Strings are JavaScript-escaped without added quotes, so Code must supply its own quotes
        /// around {0}. Other values pass through and are formatted by string.Format.
        /// </summary>
        private static object GetScriptArgument(object a_value)
        {
            return a_value is string text ? HttpUtility.JavaScriptStringEncode(text) : a_value;
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var record = base.GetCtlTreeRecord(a_referencedPaths);
            // Values are supplied lazily, with null checks because LinkText and DataSource may be
            // unset.
            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { nameof(Code), () => Code },
                { nameof(LinkText), () => LinkText?.GetValue(this) },
                { nameof(DataSource), () => DataSource?.DataSource },
                { nameof(TabOrder), () => TabOrder }
            });
            return record;
        }
    }
}
