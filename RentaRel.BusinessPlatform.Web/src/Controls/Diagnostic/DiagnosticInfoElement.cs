/*
 * Renders diagnostic data as an HTML table. Each DiagnosticTableRow turns its key, values and
 * buttons into cells when it is passed to DiagnosticInfoElement.Add. Any row setting that affects
 * cells, such as IsAddColon or Values, must therefore be made before Add. The element keeps rows
 * in a list and adds them as child controls in CreateChildControls. At PreRender it registers one
 * client Diagnostic.InitElement call per button, using each LinkButton's client id and its
 * JavaScript function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using table = System.Web.UI.WebControls.Table;

namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    // ReSharper disable InconsistentNaming
    public class DiagnosticInfoElement : table
    {
        #region Metody publiczne

        public void Add(DiagnosticTableRow a_diagnosticTableRow)
        {
            // Generate runs on every Add, so adding the same row twice would append its cells
            // again.
            a_diagnosticTableRow.Generate();
            m_diagnosticTableRows.Add(a_diagnosticTableRow);
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            RenderJavaScript();
        }

        private void RenderJavaScript()
        {
            // For example, if the only buttons are the header's close and toggle buttons, this
            // yields two InitElement calls joined by ";". Client ids are read here, when the
            // buttons already sit in the control tree.
            string javaScript =
                string.Join(";", m_diagnosticTableRows
                    .Where(a_item => a_item.HasButton)
                    .SelectMany(row => row.DiagnosticTableRowButtons)
                    .Select(btn => "Diagnostic.InitElement(\"" + btn.ButtonId + "\", \"" + btn.Function + "\")"));
            JsArgumentsHelper.AddDomReady(Page, javaScript);
        }

        public void Clear()
        {
            m_diagnosticTableRows.Clear();
        }
        #endregion
        #region Metody chronione

        protected override void CreateChildControls()
        {
            Style["border"] = "1px solid black";
            Style["background-color"] = "#FFFF7A";
            Style["min-width"] = "700px";
            Style["padding"] = "4px";
            Style["border-collapse"] = "collapse";
            Style["border-spacing"] = "0px";
            Style["padding"] = "0px";
            Style["font-size"] = "7pt";
            Style["font-family"] = "Tahoma, Verdana";

            foreach (var row in m_diagnosticTableRows)
            {
                Controls.Add(row);
            }
        }

        #endregion

        readonly List<DiagnosticTableRow> m_diagnosticTableRows = new List<DiagnosticTableRow>();
    }

    public class DiagnosticTableRowButton
    {
        public LinkButton LinkButton;

        public string Function { get; protected set; }
        /// <summary>
        /// This is read at PreRender, once the button is inside the page's control tree.
        /// </summary>
        public string ButtonId => LinkButton.ClientID;

        public DiagnosticTableRowButton(string a_name, string a_function, string a_css)
        {
            LinkButton = new LinkButton { Text = a_name, CssClass = a_css };
            AddLinkButtonCellStyle(LinkButton);
            Function = a_function;
        }

        private static void AddLinkButtonCellStyle(WebControl a_control)
        {
            a_control.Style["float"] = "right";
        }
    }

    public class DiagnosticTableRow : TableRow
    {
        private const string Br = "<br/>";

        public List<ValueItem> Values { get; protected set; }
        private readonly string m_Key;

        public bool HasButton => DiagnosticTableRowButtons.Any();

        
        private const string ExpandClass = "expandable";

        public bool IsExpanded { get; set; }

        public DiagnosticTableRow(bool a_isVisible) : this(string.Empty, null, a_isVisible, true)
        {
        }

        public DiagnosticTableRow(string a_key, bool a_isVisible) : this(a_key, null, a_isVisible)
        {
        }

        public IList<DiagnosticTableRowButton> DiagnosticTableRowButtons = new List<DiagnosticTableRowButton>();
        /// <summary>
        /// A null value leaves Values empty, so the value cell is empty; isExpanded false makes the
        /// row hidden.
        /// </summary>
        public DiagnosticTableRow(string a_key, object a_value, bool a_isExpanded, bool encode = true)
        {
            m_Key = a_key;
            Values = new List<ValueItem>();
            if (a_value != null)
            {
                Values.Add(new ValueItem { Value = a_value, Encode = encode });
            }
            IsExpanded = a_isExpanded;
        }

        public void AddButton(string a_name, string a_function, string a_css)
        {
            DiagnosticTableRowButtons.Add(new DiagnosticTableRowButton(a_name, a_function, a_css));
        }

        public bool IsAddColon { get; set; } = true;

        public void Generate()
        {
            // With IsAddColon set, the key "Url" becomes "Url:"; the key is written as cell text
            // exactly as given.
            var t = new TableHeaderCell { Text = IsAddColon ? AddColon(m_Key) : m_Key };
            AddTableHeaderCellStyle(t);
            Cells.Add(t);

            // Values are joined with <br/>, and each is HTML-encoded unless its Encode flag is
            // false, so raw markup such as the URL anchor passes through.
            var c = new TableCell { Text = string.Join(Br, Values.Select(x => x.Encode ? System.Web.HttpUtility.HtmlEncode(x.Value) : x.Value).ToArray<object>()) };
            AddTableRowCellStyle(c);
            
            if (HasButton)
            {
                foreach (var btn in this.DiagnosticTableRowButtons)
                {
                    // Buttons go into the value cell; in the builders shown, rows with buttons are
                    // created without a value.
                    c.Controls.Add(btn.LinkButton);
                }
            }

            Cells.Add(c);
            // Hidden rows get an inline display:none and the expandable class appended. With no
            // prior class the result starts with a space, for example " expandable".
            if (!IsExpanded)
            {
                this.Attributes.Add("style", "display:none");
                this.CssClass = string.Join(" ", this.CssClass, ExpandClass);
            }
        }

      

        #region Metody prywatne

        private static void AddTableHeaderCellStyle(WebControl a_control)
        {
            a_control.Style["border-bottom"] = "1px solid gray";
            a_control.Style["text-align"] = "left";
            a_control.Style["color"] = "#800000";
            a_control.Style["font-size"] = "7pt";
        }

        private static void AddTableRowCellStyle(WebControl a_control)
        {
            a_control.Style["border-bottom"] = "1px solid gray";
            a_control.Style["color"] = "#404040";
            a_control.Style["text-align"] = "right";
        }
        private static string GetRowTitle(string a_title)
        {
            return System.Web.HttpUtility.HtmlEncode(a_title + (a_title.Length > 1 && a_title[a_title.Length - 1] != ':' ? ":" : ""));
        }

        #endregion
        /// <summary>
        /// This appends ":" unconditionally, so an empty key becomes ":".
        /// </summary>
        protected string AddColon(string a_text) => $"{a_text}:";
    }

    public class ValueItem
    {
        public object Value { get; set; }
        /// <summary>
        /// Values are HTML-encoded unless this is set to false.
        /// </summary>
        public bool Encode { get; set; } = true;
    }
}
