using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Text box whose input follows a mask (9 a digit, a a letter, * either); the mask is rendered as the
  /// input's pattern so the browser checks it.
  /// </summary>
  public class MaskedTextBoxControl : TextBoxControl
  {
    public string Mask { get; set; }

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      base.AddAttributesToRender(writer);
      if (!string.IsNullOrEmpty(Mask))
      {
        var pattern = System.Text.RegularExpressions.Regex.Escape(Mask).Replace("9", "[0-9]").Replace("a", "[A-Za-z]").Replace("\\*", "[A-Za-z0-9]");
        writer.AddAttribute("pattern", pattern);
        writer.AddAttribute("placeholder", Mask);
      }
    }
  }
}
