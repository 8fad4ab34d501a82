/*
 * Runs the rights mapping tree over definitions that this test class supplies itself. The class
 * registers itself as IRights, returns its seeded list from GetAllDefinitions and records every
 * definition passed to Update. That way both the tree's display of one role's rights and the set
 * it saves can be checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.BusinessPlatform.Web.Controls.Rights;
using RentaRel.Framework;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  [Collection("ObjectBuilder")]
  public class RightsTests : IRights {
    /// <summary>
    /// Exposes the control's protected tree view.
    /// </summary>
    private class Tree : RightsMappingTreeControl {
      public TreeView View => m_treeView;
    }

    private readonly List<RightDefinition> m_rights = new List<RightDefinition>();
    /// <summary>
    /// Collects what the tree saves; it stays empty until SaveChanges.
    /// </summary>
    private readonly List<RightDefinition> m_updated = new List<RightDefinition>();

    public IEnumerable<RightDefinition> GetAllDefinitions(bool a_refresh) => m_rights;
    public void Update(IEnumerable<RightDefinition> a_definitions) => m_updated.AddRange(a_definitions);
    public IEnumerable<VersionInfo> GetReferents(RightInfo a_right) => Enumerable.Empty<VersionInfo>();

    private RightDefinition Right(string a_name, Guid? a_parent, bool a_group, params string[] a_roles) {
      // Each right gets a fresh id, and the group's id becomes its children's ParentId.
      var right = new RightDefinition { Info = new RightInfo { Id = Guid.NewGuid(), Name = a_name }, ParentId = a_parent, IsGroup = a_group, Roles = a_roles.ToList() };
      m_rights.Add(right);
      return right;
    }

    [Fact]
    public void TheRolesRightsAreShownAndAChangedMappingIsSavedAlone() {
      ObjectBuilder.RegisterInstance<IRights>(this);
      var lists = Right("Lists", null, true);
      var read = Right("Read", lists.Info.Id, false, "Admin", "Clerk");
      var delete = Right("Delete", lists.Info.Id, false, "Admin");
      var tree = new Tree();
      tree.InitTree();

      tree.SetRoleMappings("Clerk");
      // The group sits under the tree's first root node.
      var group = tree.View.Nodes[0].ChildNodes[0];
      Assert.Equal(new[] { true, false }, group.ChildNodes.Cast<TreeNode>().Select(n => n.Checked));
      // The group node stays unchecked even though one of its children is checked.
      Assert.False(group.Checked);

      group.ChildNodes[1].Checked = true;
      tree.SaveChanges();
      // Only the changed right is passed to Update; Read, whose mapping did not change, is left
      // out.
      Assert.Equal(new[] { delete }, m_updated);
      // Checking the node appends the role after the existing Admin.
      Assert.Equal(new[] { "Admin", "Clerk" }, delete.Roles);
      Assert.Equal(new[] { "Admin", "Clerk" }, read.Roles);
    }
  }
}
