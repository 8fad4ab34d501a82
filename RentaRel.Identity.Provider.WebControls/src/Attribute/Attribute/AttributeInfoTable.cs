/*
 * Builds a header panel once, in the constructor: a title row above a nested two-row table that
 * labels an object type's name and its identifier. The two value labels are exposed so that an
 * owner, as AttributeEditOrder does, can place AttributeInfo in its own layout and set the label
 * text later.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Identity.Provider.WebControls.Attribute.Resources;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.Attribute.Attribute {
    public class AttributeInfoTable : AttributeModuleControl {
        private readonly Label m_objectType;
        public Label ObjectName { get; }
        public Label ObjectType { get { return m_objectType; } }
        public Panel AttributeInfo { get; }
        
        public AttributeInfoTable() {
            this.m_objectType = new Label();
            this.ObjectName = new Label();

            this.AttributeInfo = new Panel();

            // Building here means the labels are already inside the panel before any caller sets
            // their text; the returned panel is the same instance as AttributeInfo.
            this.CreateInfoPanel();
        }

        private Panel CreateInfoPanel() {
            Table tbl = new Table();
            tbl.Width = new Unit(100, UnitType.Percentage);
            TableRow tr = new TableRow();
            tr.Cells.Add(CreateCell(PolishResources.TypeObjectInfo, CssTitle, 100));
            tbl.Rows.Add(tr);
            tr = new TableRow();
            TableCell td = new TableCell();
            Table tbl2 = new Table();
            tbl2.CssClass = CssTableInfo;
            // The inner table gets a small top margin to separate it from the title row.
            tbl2.Style[HtmlTextWriterStyle.MarginTop] = "2px";
            tbl2.Width = new Unit(100, UnitType.Percentage);
            tbl2.Rows.Add(CreateRow(PolishResources.NameTypeObject + ":", CssLabelInfo, 30, this.ObjectName, CssLabelInfo, 70));
            tbl2.Rows.Add(CreateRow(PolishResources.IdentifierTypeObject + ":", CssLabelInfo, 30, this.ObjectType, CssLabelInfo, 70));

            td.Controls.Add(tbl2);
            tr.Cells.Add(td);
            tbl.Rows.Add(tr);
            this.AttributeInfo.Controls.Add(tbl);
            return this.AttributeInfo;
        }
    }


}
