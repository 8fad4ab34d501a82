/*
 * Plain data holder for one tree node. TreeViewControl reads its Id, Text, Classes, Disabled,
 * Expanded, HasChildren and Children when rendering.
 */
using System.Collections.ObjectModel;
using System.Web.UI;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// A node of a <see cref="TreeViewControl"/>.
  /// </summary>
  public class TreeViewControlItem : ITreeViewItem
  {
    public string Id { get; set; }
    public string Text { get; set; }
    public Collection<Control> Controls { get; set; } = new Collection<Control>();
    public bool Expanded { get; set; }
    public string Classes { get; set; }
    public bool HasChildren { get; set; }
    public string ParentId { get; set; }
    public bool Disabled { get; set; }
    public Collection<string> Path { get; set; } = new Collection<string>();
    /// <summary>
    /// Null means not loaded: an expanded node with HasChildren is then fetched through Refresh,
    /// while an empty collection renders nothing.
    /// </summary>
    public Collection<ITreeViewItem> Children { get; set; }
    public object AttachedObject { get; set; }
  }
}
