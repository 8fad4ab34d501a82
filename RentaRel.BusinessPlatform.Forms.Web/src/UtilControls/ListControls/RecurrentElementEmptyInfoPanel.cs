/*
 * A list panel that shows the list's empty-list message, or Localization.None, as an HTML-encoded
 * label.
 */
using System.Web;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using Label = System.Web.UI.WebControls.Label;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
  public class RecurrentElementEmptyInfoPanel : RecurrentElementBasePanel
  {
    /// <summary>
    /// Exposes ShouldRenderTags under a public name.
    /// </summary>
    public bool ShouldRender
    {
      get { return ShouldRenderTags; }
      set { ShouldRenderTags = value; }
    }

    public RecurrentElementEmptyInfoPanel(WebHorizontalListControl a_list) : base(a_list)
    {
      var emptyListMessage = a_list.EmptyListMessage.GetValueOrDefault(a_list, Localization.None);
      Controls.Add(new Label
      {
        Text = HttpUtility.HtmlEncode(emptyListMessage),
        CssClass = "a-no-entries"
      });
    }
  }
}
