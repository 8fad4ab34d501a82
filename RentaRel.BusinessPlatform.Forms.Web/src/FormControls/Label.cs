/*
 * Renders the static text of a form as an HTML label element. The text is a dynamic value resolved
 * once, optionally HTML-encoded, with line breaks turned into br tags. It is added as a literal
 * child during Page_PreRenderComplete rather than while the control tree is built. The "for"
 * attribute is mapped from a control name to the client id of the matching data-bound control's
 * input, which DataBoundControl.GetAssociatedLabel relies on in the reverse direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Constants;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(LabelDefinition))]
    public class Label : WebBaseControl, ILabelDefinition
    {
        protected override StylesHelper.DefaultClasses DefaultStyleClass
        {
            get { return StylesHelper.DefaultClasses.Label; }
        }

        #region Fields

        private string _text;

        private bool _addWrapPanel;
        /// <summary>
        /// Becomes true only during Page_PreRenderComplete when the CSS class contains "Badge", so
        /// it is false if read earlier.
        /// </summary>
        internal override bool AddWrapPanel { get { return _addWrapPanel; } }

        public DynamicValue<string> LabelText { get; set; }

        public string ComputedLabelText
        {
            get
            {
                // Computed once and cached; an empty result is cached as an empty string and
                // returned without encoding.
                if (_text == null)
                {
                    _text = DynamicValue.GetValueOrDefault(LabelText, this) ?? string.Empty;

                    if (_text.Length == 0) return string.Empty;

                    // Encoding comes before the newline replacement so the inserted br tags stay
                    // markup. Example: "A & B" + NewLine + "C" becomes "A &amp; B<br/>C". Without
                    // HTMLEncode the text is emitted as raw markup.
                    if (HTMLEncode)
                        _text = HttpUtility.HtmlEncode(_text);
                    _text = _text.Replace(Environment.NewLine, "<br/>");
                }

                return _text;
            }
        }

        public bool HTMLEncode { get; set; }

        public string AssociatedControlID { get; set; }

        #endregion Fields

        #region Constructors

        public Label(LabelDefinition a_boFieldLabel)
			: base(a_boFieldLabel)
        {
            HTMLEncode = a_boFieldLabel.HTMLEncode;
            LabelText = a_boFieldLabel.LabelText;
            AssociatedControlID = a_boFieldLabel.AssociatedControlID;
        }

        #endregion Constructors

        protected override void Accept(IControlVisitor a_visitor)
        {
            a_visitor.Visit(this);
        }

        public override string ValidClientId
        {
            get { return ClientID; }
        }

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, this);
        }

        protected override void FillControlCollection()
        {
            // Adds no children here; the text is added in Page_PreRenderComplete, and view state
            // is off, so the text is produced again on every request.
            EnableViewState = false;
        }

        public override void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // The label is published as the current control before ComputedLabelText resolves its
            // dynamic value.
            Configuration.SetData("CurrentControl", this);

            if (!string.IsNullOrEmpty(ComputedLabelText))
            {
                Controls.Add(new LiteralControl(ComputedLabelText));
            }

            base.Page_PreRenderComplete(sender, e);

            if (CssClass.Contains("Badge"))
                _addWrapPanel = true;

            StylesHelper.CorrectControlStyle(this);
        }

        #region Methods

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Label; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(AssociatedControlID))
            {
                // The name is looked up among data-bound controls in the same naming container. If
                // one matches, "for" gets its input's client id; otherwise the raw name is used.
                var associatedLabel = NamingContainer?.FlattenChildren<DataBoundControl>()?.FirstOrDefault(c => c.Name == AssociatedControlID);
                writer.AddAttribute(HtmlTextWriterAttribute.For, associatedLabel?.ValidClientId ?? AssociatedControlID);
            }

            base.AddAttributesToRender(writer);
        }

        #endregion Methods
        #region Events handles 

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var data = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(data, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
                {"HTMLEncode", () => HTMLEncode},
                {"LabelText", () => LabelText?.GetValue(this) },
            });
            return data;
        }

        #endregion Events handles 

    }
}
