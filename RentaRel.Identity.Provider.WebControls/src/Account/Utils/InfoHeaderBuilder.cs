/*
 * Builds an info table from label and value pairs, placing two pairs in each row. Each pair
 * becomes an HTML-encoded label cell followed by a value cell.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Utility;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
using Account.ServiceLayer;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Utility;
using Vip.DomainModel.Account;

namespace RentaRel.Identity.Provider.WebControls.Account.Utils {
   internal static class InfoHeaderBuilder {
      internal static Table GetHeaderTableNew(Dictionary<string, string> a_params) {

         Table table = new Table();
         table.Style[System.Web.UI.HtmlTextWriterStyle.TextAlign] = "left";
         table.CellSpacing = 0;
         table.CellPadding = 0;

         int p_headerItemCount = 0;
         TableRow tr = new TableRow();
         foreach (var p_obj in a_params) {
            p_headerItemCount++;
            // An odd running count starts a new row and an even count closes it. For example,
            // three entries give one row of four cells and a final row of two cells.
            if (p_headerItemCount % 2 != 0) {
               tr = new TableRow();
            }

            TableCell tc = new TableCell();
            tc.CssClass = "CSS_LabelInfo";
            tc.Text = TextHtmlEncoder.HtmlEncodeForLabel(p_obj.Key);
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.CssClass = "CSS_TextInfo";
            tc.Text = TextHtmlEncoder.HtmlEncodeForLabel(p_obj.Value);
            tr.Cells.Add(tc);


            // Set inside the loop, so an empty dictionary returns a table with no rows and no CSS
            // class.
            table.CssClass = "CSS_InfoTable";

            if (p_headerItemCount % 2 == 0) {
               table.Rows.Add(tr);
            }
         }
         // Adds the last row when the entry count is odd, because the even check inside the loop
         // never added it.
         if (p_headerItemCount % 2 != 0) {
            table.Rows.Add(tr);
         }
         return table;
      }


   }
}
