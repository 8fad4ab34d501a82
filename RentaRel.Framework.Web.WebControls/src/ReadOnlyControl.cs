/*
 * When IsReadOnly is set, OnPreRender disables every WebControl nested at any depth inside the
 * panel, just before rendering, while the panel itself stays enabled.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Container that, when <see cref="IsReadOnly"/>, shows the inputs inside it disabled.
  /// </summary>
  public class ReadOnlyControl : Panel
  {
    public bool IsReadOnly { get; set; }

    protected override void OnPreRender(System.EventArgs e)
    {
      base.OnPreRender(e);
      if (IsReadOnly)
      {
        Disable(this);
      }
    }

    private static void Disable(Control a_control)
    {
      foreach (Control child in a_control.Controls)
      {
        if (child is WebControl webControl)
        {
          webControl.Enabled = false;
        }
        // The recursion also goes into children that are not WebControls, so inputs inside plain
        // containers such as EmptyControl are disabled too.
        Disable(child);
      }
    }
  }
}
