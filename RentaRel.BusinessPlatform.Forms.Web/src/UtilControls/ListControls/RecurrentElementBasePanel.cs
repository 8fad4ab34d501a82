/*
 * Base panel for the rows of a list content table. It reaches its row and table through Parent
 * chains, so it must sit in a cell inside a row inside a table, as EncapsulateWithRow arranges. In
 * tab-strip mode it renders without its own tags and starts counting rows after the header row.
 */
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using WebControl = System.Web.UI.WebControls.WebControl;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
    public class RecurrentElementBasePanel : System.Web.UI.WebControls.Panel
    {
        private readonly int _indexStartPosition;

        protected internal WebHorizontalListControl MyList { get; set; }
        protected Row MyRow => (Row)Parent.Parent;
        protected Table MyTable => (Table)Parent.Parent.Parent;
        protected bool ShouldRenderTags { get; set; }

        internal int ListIndex
        {
            get
            {
                var counter = 0;

                // Counts rows that hold a RecurrentElementPanel as their last WebControl, from the
                // start position up to RealPosition plus start, then subtracts start. Tab strip:
                // start 1 and RealPosition 3 count rows 1 to 3, so three panels give 3 - 1 = 2.
                // Other modes: start 0 and RealPosition 2 count rows 0 and 1, giving 2.
                for (int i = _indexStartPosition, maxValue = RealPosition + _indexStartPosition; i < maxValue; i++)
                {
                    if (MyTable.Rows[i].Cells[0].Controls.OfType<WebControl>().Last() is RecurrentElementPanel)
                    {
                        counter++;
                    }
                }

                return counter - _indexStartPosition;
            }
        } // List Index

        /// <summary>
        /// Returns -1 when the panel is not placed under a table.
        /// </summary>
        internal int RealPosition => MyTable?.Rows.GetRowIndex(MyRow) ?? -1;

        public RecurrentElementBasePanel(WebHorizontalListControl list)
        {
            MyList = list;

            if (list.Mode != ControlInterfaces.ListMode.TabStrip)
            {
                ShouldRenderTags = true;
                _indexStartPosition = 0;
            }
            else
            {
                // Tab-strip tables keep the header list in row 0, so counting starts at row 1.
                ShouldRenderTags = false;
                _indexStartPosition = 1;
            }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (ShouldRenderTags)
            {
                base.RenderBeginTag(writer);
            }
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (ShouldRenderTags)
            {
                base.RenderEndTag(writer);
            }
        }
    }
}
