/*
 * Tests unit hierarchies on PostgreSQL: adding, moving and removing units with their stored paths,
 * deletion through the replication feed, a round trip through the exported units file, and a
 * missing import file. The constructor empties every unit-hierarchy table before each test, so
 * each test sees only its own units and can look them up by name. The "VipDatabase" collection
 * keeps these tests from running at the same time as the other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using global::Hierarchy.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Xunit;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// The unit hierarchy through RentaRel.Identity.Provider.ServiceLayer's services on PostgreSQL: add, move, remove (with the stored paths
  /// kept by UpdateUnitHierarchyPaths), and export/import of the units file.
  /// </summary>
  [Collection("VipDatabase")]
  public class UnitHierarchyTests
  {
    public UnitHierarchyTests()
    {
      VipBackEnd.EnsureReady();
      // Relations and link rows are deleted before the units, hierarchies and types they point to.
      VipBackEnd.Execute("DELETE FROM HierarchyUnitRelation; DELETE FROM HierarchyUnitHierarchyRelation; DELETE FROM Profile2UnitProfile2Unit; " +
                         "DELETE FROM HierarchyUnit; DELETE FROM HierarchyUnitHierarchy; DELETE FROM HierarchyUnitType");
    }

    /// <summary>
    /// Returns the stored '|'-joined path of a unit in a hierarchy, or null when the unit has no
    /// relation there.
    /// </summary>
    private static string PathOf(int a_hierarchy, int a_slave) =>
      (string)VipBackEnd.Scalar("SELECT HUR_PATH FROM HierarchyUnitRelation WHERE HUR_HIERARCHY_ID = @p0 AND HUR_SLAVE = @p1", a_hierarchy, a_slave);

    [Fact]
    public void UnitsAreAddedMovedAndRemovedInAHierarchy()
    {
      using (SimpleDataContextManager.CreateScoped()) {
      var type = ObjectBuilder.GetInstance<IUnitTypeServices>().CreateNewUnitType("Dział", "DZ", "dział firmy");
      var units = ObjectBuilder.GetInstance<IUnitServices>();
      var top = units.CreateNewUnit("Zarząd", null, "Z1", null, "Kraków", "Rynek", "1", "31-000", type.Id);
      var sub = units.CreateNewUnit("Kadry", null, "K1", null, "Kraków", "Rynek", "2", "31-000", type.Id);
      var hierarchies = ObjectBuilder.GetInstance<IHierarchyServices<global::Hierarchy.DomainModel.Unit>>();
      var hierarchy = hierarchies.CreateNewHierarchy("Struktura");

      hierarchies.AddNewItemToHierarchy(hierarchy.Id, null, top.Id);
      hierarchies.AddNewItemToHierarchy(hierarchy.Id, top.Id, sub.Id);
      // With top 3 and sub 4, the sub's path is "3|4".
      Assert.Equal(top.Id + "|" + sub.Id, PathOf(hierarchy.Id, sub.Id));
      // The selection path marks every id on it with ":unit". For example "3:unit|4:unit".
      Assert.Equal(top.Id + ":unit|" + sub.Id + ":unit", hierarchies.GetHierarchySelectionPath(hierarchy.Id, sub.Id + ":unit"));

      // A null master moves the sub to the top, so its path shrinks to its own id alone.
      hierarchies.ChangeItemInHierarchy(hierarchy.Id, null, sub.Id);
      Assert.Equal(sub.Id.ToString(), PathOf(hierarchy.Id, sub.Id));

      Assert.True(hierarchies.RemoveItemFromHierarchy(hierarchy.Id, sub.Id));
      // Removing the sub deletes its relation row, so no path is left for it.
      Assert.Null(PathOf(hierarchy.Id, sub.Id));
      // A second removal of the same unit reports false.
      Assert.False(hierarchies.RemoveItemFromHierarchy(hierarchy.Id, sub.Id));
      }
    }

    [Fact]
    public void UnitHierarchyDeletedInTheFeedIsRemoved()
    {
      var start = DateTime.UtcNow.AddMinutes(-1);
      int id;
      using (SimpleDataContextManager.CreateScoped())
      {
        var hierarchies = ObjectBuilder.GetInstance<IHierarchyServices<global::Hierarchy.DomainModel.Unit>>();
        var feed = (History.ServiceLayer.Versions.IVersionProvider)hierarchies;
        id = hierarchies.CreateNewHierarchy("Usunięta").Id;
        // The feed entry is picked by the id carried in its HierarchyDT content.
        var item = feed.GetModifiedObjects(start).Single(a_item => ((XmlSyndicationContent)a_item.Content).ReadContent<HierarchyDT>().Id == id);
        feed.ProcessVersion((XmlSyndicationContent)item.Content, History.DomainModel.Operation.Delete);
      }
      Assert.Equal(0L, VipBackEnd.Scalar("SELECT COUNT(*) FROM HierarchyUnitHierarchy WHERE HUH_ID = @p0", id));
    }

    /// <summary>
    /// The second case adds a comma to the type description, the unit description and the hierarchy
    /// name, which the file must carry back intact.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData(", północ")]
    public void ExportedUnitsFileIsImportedBack(string a_suffix)
    {
      var file = Path.GetTempFileName();
      using (SimpleDataContextManager.CreateScoped()) {
      var type = ObjectBuilder.GetInstance<IUnitTypeServices>().CreateNewUnitType("Oddział", "OD", "oddział" + a_suffix);
      var units = ObjectBuilder.GetInstance<IUnitServices>();
      var top = units.CreateNewUnit("Centrala", null, "C1", null, "Gdańsk", "Długa", "1", "80-000", type.Id);
      var sub = units.CreateNewUnit("Filia", "filia" + a_suffix, "F1", null, "Gdańsk", "Długa", "2", "80-000", type.Id);
      var hierarchies = ObjectBuilder.GetInstance<IHierarchyServices<global::Hierarchy.DomainModel.Unit>>();
      var hierarchy = hierarchies.CreateNewHierarchy("Sieć" + a_suffix);
      hierarchies.AddNewItemToHierarchy(hierarchy.Id, null, top.Id);
      hierarchies.AddNewItemToHierarchy(hierarchy.Id, top.Id, sub.Id);
      Assert.True(ObjectBuilder.GetInstance<IImportExportServices>().ExportUnits(file, out _));
      }

      // Clearing the tables makes the import create new rows with new ids, so the checks below
      // find them by name.
      VipBackEnd.Execute("DELETE FROM HierarchyUnitRelation; DELETE FROM HierarchyUnit; DELETE FROM HierarchyUnitHierarchy; DELETE FROM HierarchyUnitType");
      try
      {
        using (SimpleDataContextManager.CreateScoped())
          Assert.True(ObjectBuilder.GetInstance<IImportExportServices>().ImportUnits(file, out var message), message);
      }
      finally
      {
        File.Delete(file);
      }

      var newTop = (int)VipBackEnd.Scalar("SELECT HU_ID FROM HierarchyUnit WHERE HU_NAME = 'Centrala'");
      var newSub = (int)VipBackEnd.Scalar("SELECT HU_ID FROM HierarchyUnit WHERE HU_NAME = 'Filia'");
      var newHierarchy = (int)VipBackEnd.Scalar("SELECT HUH_ID FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0", "Sieć" + a_suffix);
      // The relation is rebuilt with the new ids, for example "17|18" where the export held other
      // numbers.
      Assert.Equal(newTop + "|" + newSub, PathOf(newHierarchy, newSub));
      // The sub keeps its type, found through the type's symbol.
      Assert.Equal("OD", VipBackEnd.Scalar("SELECT HUT_SYMBOL FROM HierarchyUnit JOIN HierarchyUnitType ON HUT_ID = HU_TYPE_ID WHERE HU_ID = @p0", newSub));
    }

    [Fact]
    public void ImportOfAMissingFileIsRefused()
    {
      string message;
      using (SimpleDataContextManager.CreateScoped())
        Assert.False(ObjectBuilder.GetInstance<IImportExportServices>().ImportUnits(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"), out message));
      Assert.False(string.IsNullOrEmpty(message));
    }
  }
}
