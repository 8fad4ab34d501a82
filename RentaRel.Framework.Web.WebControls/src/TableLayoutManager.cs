using System.Web.UI;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Lays a control's children out in a table, row by row; the option is the number of columns
  /// (default 2).
  /// </summary>
  public class TableLayoutManager : ILayoutManager
  {
    public object CreateDefaultOption() => 2;

    public void Render(object a_Option, ILayoutControl a_control, HtmlTextWriter a_writer)
    {
      int columns = a_Option is int count && count > 0 ? count : 2;
      a_writer.RenderBeginTag(HtmlTextWriterTag.Table);
      for (int i = 0; i < a_control.Controls.Count; i += columns)
      {
        a_writer.RenderBeginTag(HtmlTextWriterTag.Tr);
        for (int j = i; j < i + columns && j < a_control.Controls.Count; j++)
        {
          a_writer.RenderBeginTag(HtmlTextWriterTag.Td);
          a_control.Controls[j].RenderControl(a_writer);
          a_writer.RenderEndTag();
        }
        a_writer.RenderEndTag();
      }
      a_writer.RenderEndTag();
    }
  }
}
