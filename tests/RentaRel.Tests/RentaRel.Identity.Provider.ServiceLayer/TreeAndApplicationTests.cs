/*
 * Creates two units, one under the other, in a unit hierarchy, and creates an application. In a
 * new scope it reads the units through the unit-tree services and binds the hierarchy to the
 * application. In a third scope it reads the binding and a unit back through the integration
 * module's own services. Each phase has its own data context scope, so the later phases work
 * through a fresh context.
 */
using System;
using System.Linq;
using global::Hierarchy.ServiceLayer;
using HierarchyTree.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Xunit;
using Integration = HierarchyToApplicationIntegration;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// The read-only unit tree for the UI and the binding of a hierarchy to an application, through RentaRel.Identity.Provider.ServiceLayer's services
  /// on PostgreSQL.
  /// </summary>
  [Collection("VipDatabase")]
  public class TreeAndApplicationTests : IDisposable
  {
    /// <summary>
    /// This value is the application name, the hierarchy name, the type symbol and the prefix of
    /// both units' primary IDs (-1 and -2), and Dispose deletes by it.
    /// </summary>
    private readonly string m_name = "tree-" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public TreeAndApplicationTests()
    {
      VipBackEnd.EnsureReady();
    }

    public void Dispose()
    {
      // The application row is deleted by its name first, then relations go before their hierarchy
      // and units before their type.
      VipBackEnd.Execute("DELETE FROM RoleModuleApplication WHERE APP_NAME = @p0", m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyUnitRelation WHERE HUR_HIERARCHY_ID IN (SELECT HUH_ID FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0)", m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0", m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyUnit WHERE HU_PRIMARY_ID LIKE @p0; DELETE FROM HierarchyUnitType WHERE HUT_SYMBOL = @p1", m_name + "%", m_name);
    }

    [Fact]
    public void UnitTreeIsReadAndItsHierarchyIsBoundToAnApplication()
    {
      int top, sub, hierarchy, app;
      using (SimpleDataContextManager.CreateScoped())
      {
        var type = ObjectBuilder.GetInstance<IUnitTypeServices>().CreateNewUnitType("Pion", m_name, "pion");
        var units = ObjectBuilder.GetInstance<IUnitServices>();
        top = units.CreateNewUnit("Zarząd", null, m_name + "-1", null, "Kraków", "Rynek", "1", "31-000", type.Id).Id;
        sub = units.CreateNewUnit("Kadry", null, m_name + "-2", null, "Kraków", "Rynek", "2", "31-000", type.Id).Id;
        var hierarchies = ObjectBuilder.GetInstance<IHierarchyServices<global::Hierarchy.DomainModel.Unit>>();
        hierarchy = hierarchies.CreateNewHierarchy(m_name).Id;
        hierarchies.AddNewItemToHierarchy(hierarchy, null, top);
        hierarchies.AddNewItemToHierarchy(hierarchy, top, sub);
        app = ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().CreateNewApplication(m_name, "Aplikacja").Id;
      }

      using (SimpleDataContextManager.CreateScoped())
      {
        var trees = ObjectBuilder.GetInstance<IUnitTreeServices>();
        Assert.Equal(new[] { "Zarząd" }, trees.GetHierarchyById(hierarchy).Roots.Select(a_root => a_root.Name));
        // The item is looked up by primary ID (m_name + "-1") rather than by database ID. With all
        // three criteria null nothing matches, and null comes back.
        var item = trees.GetHierarchyItem(hierarchy, null, m_name + "-1", null);
        Assert.Equal(new[] { "Kadry" }, item.Subordinates.Select(a_item => a_item.Name));
        Assert.Null(trees.GetHierarchyItem(hierarchy, null, null, null));

        ObjectBuilder.GetInstance<Integration.ServiceLayer.Interfaces.IApplicationServices>().SetHierarchy(app, null, hierarchy);
      }

      using (SimpleDataContextManager.CreateScoped())
      {
        Assert.Equal(m_name, ObjectBuilder.GetInstance<Integration.ServiceLayer.Interfaces.IApplicationServices>().GetById(app).UnitHierarchy.Name);
        // The integration module reads the same unit through its own Unit type and its own
        // repositories.
        var bound = ObjectBuilder.GetInstance<Integration.ServiceLayer.Interfaces.IHierarchyServices<Integration.DomainModel.Unit>>().GetHierarchyItem(hierarchy, sub);
        Assert.Equal("Kadry", bound.Name);
      }
    }
  }
}
