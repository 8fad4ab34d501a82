using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Tree filled on demand through <see cref="Refresh"/>: the roots first (source call), then the children of
  /// every expanded node that has some. A click on a node selects it (post back); the selection is the path
  /// of node ids from the root joined by '|'.
  /// </summary>
  public class TreeViewControl : WebControl, IPostBackEventHandler
  {
    public const char PathSeparator = '|';

    public TreeViewRefreshHandler Refresh { get; set; }

    public int TreeHeight { get; set; }

    public int TreeWidth { get; set; }

    /// <summary>
    /// Name of a client function for selection changes; the selection itself reaches the server by post back.
    /// </summary>
    public string SelectionChanged { get; set; }

    public string SelectedValue
    {
      get => (string)ViewState["sel"] ?? string.Empty;
      private set => ViewState["sel"] = value;
    }

    public ITreeViewItem SelectedNode =>
      string.IsNullOrEmpty(SelectedValue) ? null : new TreeViewControlItem { Id = SelectedValue.Split(PathSeparator).Last(), Path = new Collection<string>(SelectedValue.Split(PathSeparator)) };

    public void SetSelectedValue(string a_path)
    {
      SelectedValue = a_path;
    }

    public void RaisePostBackEvent(string eventArgument)
    {
      SelectedValue = eventArgument;
    }

    protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      base.AddAttributesToRender(writer);
      writer.AddStyleAttribute("overflow", "auto");
      if (TreeHeight > 0)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.Height, TreeHeight + "px");
      }
      if (TreeWidth > 0)
      {
        writer.AddStyleAttribute(HtmlTextWriterStyle.Width, TreeWidth + "px");
      }
    }

    protected override void RenderContents(HtmlTextWriter writer)
    {
      if (Refresh == null)
      {
        return;
      }
      Refresh(true, null, new Collection<string>(), out var roots);
      RenderItems(writer, roots, new Collection<string>());
    }

    private void RenderItems(HtmlTextWriter writer, Collection<ITreeViewItem> a_items, Collection<string> a_path)
    {
      if (a_items == null || a_items.Count == 0)
      {
        return;
      }
      writer.RenderBeginTag(HtmlTextWriterTag.Ul);
      foreach (var item in a_items)
      {
        var path = new Collection<string>(a_path.Concat(new[] { item.Id }).ToList());
        var value = string.Join(PathSeparator.ToString(), path);
        writer.RenderBeginTag(HtmlTextWriterTag.Li);
        writer.AddAttribute(HtmlTextWriterAttribute.Class, value == SelectedValue ? "selected " + item.Classes : item.Classes ?? string.Empty);
        if (!item.Disabled)
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, value));
        }
        writer.RenderBeginTag(HtmlTextWriterTag.A);
        writer.WriteEncodedText(item.Text ?? string.Empty);
        writer.RenderEndTag();
        var children = item.Children;
        if (children == null && item.Expanded && item.HasChildren)
        {
          Refresh(false, item.Id, path, out children);
        }
        RenderItems(writer, children, path);
        writer.RenderEndTag();
      }
      writer.RenderEndTag();
    }
  }
}
