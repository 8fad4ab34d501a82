/*
 * Lays out a container's child controls in a table, or writes the children straight out when
 * RenderContentOnly is set. The table's rows are built from the children and ColumnCount in
 * FillControlCollection. The container style is appended to the table's class in
 * PreRenderComplete. Render then hides the body control if no row ended up with any cell. Data
 * access and display mode come from the parent container and the form unless set locally, and tab
 * order comes from a delegate supplied by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {    
    [ControlDefinition(typeof(ComplexControlDefinition))]
    public class WebPortlet : WebBaseContainer, ITableLayoutContainer {
        private DisplayMode? m_mode = null;
        /// <summary>
        /// Supplied through SetExternalSortedIdsCollection; while it is null,
        /// GetTabOrderSortedControlIds returns a new empty list.
        /// </summary>
        private Func<List<string>> m_ExternalSortedIdsCollection = null;

        /// <summary>
        /// Assigned only by SetDataProxy; until then DataAccess returns the parent container's
        /// proxy.
        /// </summary>
        private IDataProxy m_dataAccess;

        public override IDataProxy DataAccess {
            get { return this.m_dataAccess ?? this.ParentContainer.DataAccess; }
        }

        /// <summary>
        /// Builds a new proxy only when the current one is a DataElementProxy bound to a different
        /// element; the argument is cast to DataRecord, so it must be one.
        /// </summary>
        public void SetDataProxy(IDataElement a_dataRecord)
        {
            if (this.DataAccess is DataElementProxy && 
                !ReferenceEquals(this.DataAccess.Element, a_dataRecord))
                this.m_dataAccess = new DataElementProxy(this, (DataRecord)a_dataRecord);
        }

        public IEnumerable<WebBaseControl> ControlList {
            get { return this.ControlsOnContainer; }
        }

        public bool WasThereAnyAction = false;

        #region content rendering support
        protected override bool AddContentWrapper {
            get {
                return true;
            }
        }
        #endregion content rendering support

        public int ColumnCount { get; set; }
        public int RowCount { get; set; }

        /// <summary>
        /// Layout size and the content-only flag are copied from the definition here;
        /// FillControlCollection and Render read them later.
        /// </summary>
        public WebPortlet(ComplexControlDefinitionBase a_boComplexControl): base(a_boComplexControl)
        {
            this.ColumnCount = a_boComplexControl.ColumnCount;
            this.RowCount = a_boComplexControl.RowCount;
            this.RenderContentOnly = a_boComplexControl.RenderContentOnly;
        }

        public override List<string> GetTabOrderSortedControlIds() {
            if (this.m_ExternalSortedIdsCollection == null)
                return new List<string>();

            return this.m_ExternalSortedIdsCollection();
        }
        public override DisplayMode ControlDisplayMode
        {
            get
            {
                // A mode set through the setter wins; until then the portlet follows the form's
                // mode, including later changes to it.
                if (this.m_mode.HasValue)
                    return this.m_mode.Value;

                return this.Form.DisplayMode;
            }
            set
            {
                this.m_mode = value;
            }
        }
        public override WebMainForm Form {
            get {
                // MyForm returns null in this class, so the base lookup is used unless a subclass
                // overrides MyForm.
                if (this.MyForm != null)
                    return MyForm;

                return base.Form;
            }
        }

        internal virtual WebMainForm MyForm {
            get {
                return null;
            }            
        }

        /// <summary>
        /// Table cell that resolves its CSS class only at render time, from a row-style delegate
        /// and a column-style delegate.
        /// </summary>
        private class LateStylableTableCell:TableCell
        {
            private readonly Func<string> m_addtionalRowStyle;
            private readonly Func<string> m_addtionalColumnStyle;

            public LateStylableTableCell(Func<string> a_addtionalRowStyle, Func<string> a_addtionalColumnStyle)
            {
                this.m_addtionalRowStyle = a_addtionalRowStyle;
                this.m_addtionalColumnStyle = a_addtionalColumnStyle;
            }

            protected override void Render(HtmlTextWriter a_writer)
            {
                // The two parts are joined with a space and trimmed, e.g. "odd" and "" give "odd";
                // if both are empty, CssClass is left as it was.
                string controlStyle = string.Format("{0} {1}", this.m_addtionalRowStyle(), this.m_addtionalColumnStyle()).Trim();
                this.SetCellStyle(controlStyle);
                base.Render(a_writer);
            }

            private void SetCellStyle(string a_controlStyle)
            {
                if (!string.IsNullOrWhiteSpace(a_controlStyle))
                {
                    this.CssClass = a_controlStyle;
                }                
            }
        }

        /// <summary>
        /// Also sets this portlet as the child's ParentContainer, so the child can reach the
        /// portlet's members through that link.
        /// </summary>
        public override void AddBaseControl(WebBaseControl baseControl) {
            this.ControlsOnContainer.Add(baseControl);
            baseControl.ParentContainer = this;
        }

        protected override void FillControlCollection() {
            base.FillControlCollection();

            // Rows are computed from the children and ColumnCount and appended after the base fill
            // has run.
            this.m_tbContentTable.Rows.AddRange(this.CalculateFormColumns(this.ControlsOnContainer, this.ColumnCount, -1));
        }

        public override void Page_PreRenderComplete(object sender, EventArgs e) {
            base.Page_PreRenderComplete(sender, e);

            // Joined with a single space, so an empty CssClass produces a value that starts with a
            // space.
            this.m_tbContentTable.CssClass = this.m_tbContentTable.CssClass + " " + this.ComputedContainerStyle;
        }

        protected override void Render(HtmlTextWriter writer) {
            if (this.BodyControl != null) {
                //there is a batch of control but parent control had all the controls in portlet with hide/show status,
                //so in the end there is nothig to render in the batch form.

                if (!this.m_tbContentTable.Rows.Any(x => x.Cells.Count > 0)) {
                    this.BodyControl.Visible = false;
                }
            }

            // In content-only mode each child renders itself directly, and nothing that
            // base.Render would wrap around them is written.
            if (this.RenderContentOnly) {
                this.ControlsOnContainer.ForEach(control => control.RenderControl(writer));
            } else {
                base.Render(writer);
            }
        }

        public void SetExternalSortedIdsCollection(Func<List<string>> a_func) {
            this.m_ExternalSortedIdsCollection = a_func;
        }

        /// <summary>
        /// True if any child has WasPartialRendered false; false for a portlet with no children.
        /// </summary>
        internal bool RenderingDisabled => this.ControlsOnContainer.Any(control => !control.WasPartialRendered);
    }
}
