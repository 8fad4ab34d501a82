/*
 * A table of recurrent element panels with one panel per row, plus a separate Panels list for
 * panels marked before they are added. MarkPanel and MarkPanelAt only record panels.
 * AddMarkedPanels then adds each one as a row through the virtual AddPanel and EncapsulateWithRow,
 * which subclasses override for accordion and tab-strip layouts. Create picks the subclass from
 * the list mode.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using Row = RentaRel.BusinessPlatform.Forms.Web.Bootstrap.Row;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
    public class ListContentTable : Table
    {
        public List<RecurrentElementBasePanel> Panels { get; } = new List<RecurrentElementBasePanel>();

        /// <summary>
        /// Reads the first control of the first cell in row 0 as a panel; it is null when the table
        /// has no rows.
        /// </summary>
        public RecurrentElementBasePanel FirstPanel => Rows.Count <= 0 ? null : (RecurrentElementBasePanel)Rows[0].Cells[0].Controls[0];

        public void MarkPanel(RecurrentElementBasePanel control)
        {
            Panels.Add(control);
        }

        public void AddMarkedPanels()
        {
            // Rows follow the order of Panels, so the positions given to MarkPanelAt decide row
            // order.
            Panels.ForEach(x => AddPanel(x));
        }

        public virtual void MarkPanelAt(RecurrentElementBasePanel control, int index)
        {
            Panels.Insert(index, control);
        }

        public virtual void AddPanel(RecurrentElementBasePanel control, bool isNew = false)
        {
            Rows.AddAt(Rows.Count, EncapsulateWithRow(control));
        }

        public void ChangeByGhostPanel(int index, WebHorizontalListControl list)
        {
            // Replaces the row at index with a row holding a new ghost panel, and the base
            // EncapsulateWithRow hides that row.
            ChangePanel(new RecurrentElementGhostPanel(list), index);
        }

        public string FindParentPanelControlUniqueId(string uniqueId)
        {
            foreach (var panel in Panels)
            {
                // Searches every descendant of each marked panel and returns the UniqueID of the
                // first panel that contains a control with the given UniqueID, or null if none
                // does.
                if (panel.FlattenChildren<System.Web.UI.Control>().Where(x => x.UniqueID == uniqueId).Any())
                {
                    return panel.UniqueID;
                }
            }
            return null;
        }

        private void ChangePanel(System.Web.UI.Control newPanel, int index)
        {
            Rows.RemoveAt(index);
            Rows.AddAt(index, EncapsulateWithRow(newPanel));
        } // Change Panel

        protected virtual Row EncapsulateWithRow(System.Web.UI.Control control)
        {
            var row = new Row();
            var cell = new Cell();
            cell.Controls.Add(control);

            row.Cells.Add(cell);
            row.Visible = !(control is RecurrentElementGhostPanel);

            return row;
        } // Encapsulate With Row

        internal static ListContentTable Create(ListMode listMode)
        {
            switch (listMode)
            {
                case ListMode.Accordion:
                    return new ListContentTableForAccordionMode();
                case ListMode.TabStrip:
                    return new ListContentTableWithHeaderRow();
            }

            // Any mode other than Accordion and TabStrip gets the plain table.
            return new ListContentTable();
        } // Create
    }
}
