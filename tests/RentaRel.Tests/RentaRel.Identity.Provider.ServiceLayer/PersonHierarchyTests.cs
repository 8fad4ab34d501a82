/*
 * Tests person hierarchies, in which user accounts created through IUserAccountServiceLayer are
 * the persons. CreateHierarchy places one account under another; the tests then check the stored
 * path and the subordinate count, give the worker a workplace in a unit hierarchy, remove the
 * hierarchy, and round-trip it through the import/export services. Every name built here starts
 * with the instance's random m_name, so Dispose deletes by that prefix. It removes relations
 * before hierarchies, units before their type, and account history before the accounts. The
 * "VipDatabase" collection keeps xUnit from running these tests in parallel with the other classes
 * in that collection.
 */
using System;
using System.IO;
using System.Linq;
using Account.ServiceLayer;
using global::Hierarchy.DomainModel;
using global::Hierarchy.ImportExportStructures;
using global::Hierarchy.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Xunit;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// The person hierarchy and workplaces through RentaRel.Identity.Provider.ServiceLayer's services on PostgreSQL: user accounts are the persons.
  /// </summary>
  [Collection("VipDatabase")]
  public class PersonHierarchyTests : IDisposable
  {
    /// <summary>
    /// "per-" followed by the first 10 hex digits of a new Guid, unique to each test instance.
    /// </summary>
    private readonly string m_name = "per-" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public PersonHierarchyTests()
    {
      VipBackEnd.EnsureReady();
    }

    public void Dispose()
    {
      VipBackEnd.Execute("DELETE FROM HierarchyPersonRelation WHERE HPR_HIERARCHY_ID IN (SELECT HPH_ID FROM HierarchyPersonHierarchy WHERE HPH_NAME = @p0)", m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyPersonHierarchy WHERE HPH_NAME = @p0", m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyUnitRelation WHERE HUR_HIERARCHY_ID IN (SELECT HUH_ID FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0)", "Biura " + m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0", "Biura " + m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyUnit WHERE HU_NAME = @p0; DELETE FROM HierarchyUnitType WHERE HUT_NAME = @p0", "Biuro " + m_name);
      // LIKE with the trailing % matches both the "-b" and the "-w" account of this instance.
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_ID IN (SELECT ACC_ID FROM Account WHERE ACC_NAME LIKE @p0)", m_name + "%");
      VipBackEnd.Execute("DELETE FROM Account WHERE ACC_NAME LIKE @p0", m_name + "%");
    }

    /// <summary>Two user accounts, the second under the first in a person hierarchy.</summary>
    private (int Boss, int Worker, int Hierarchy) CreateHierarchy(string a_workerLastName = "Lis")
    {
      // Callers run this inside a data-context scope. The fields passed give each account its own
      // login and identifiers derived from m_name.
      var users = ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
      var boss = users.CreateNewAccount(m_name + "-b", "Nowak", "Jan", "P" + m_name, "S" + m_name, "Kraków", "30-001", "Długa", "1", "1", "jan@example.com").Id;
      var worker = users.CreateNewAccount(m_name + "-w", a_workerLastName, "Ewa", "Q" + m_name, "T" + m_name, "Kraków", "30-001", "Długa", "1", "1", "ewa@example.com").Id;
      var persons = ObjectBuilder.GetInstance<IHierarchyServices<Person>>();
      var hierarchy = persons.CreateNewHierarchy(m_name).Id;
      // A null master puts the boss at the top of the hierarchy. The next call places the worker
      // under the boss.
      persons.AddNewItemToHierarchy(hierarchy, null, boss);
      persons.AddNewItemToHierarchy(hierarchy, boss, worker);
      return (boss, worker, hierarchy);
    }

    /// <summary>
    /// HPR_PATH holds the ids on the way from the top, joined by '|'. With boss 41 and worker 42,
    /// the worker's path is "41|42". The result is null when the person has no relation row.
    /// </summary>
    private static object PathOf(int a_person) => VipBackEnd.Scalar("SELECT HPR_PATH FROM HierarchyPersonRelation WHERE HPR_SLAVE = @p0", a_person);

    [Fact]
    public void PersonsFormAHierarchyAndHaveAWorkplace()
    {
      using (SimpleDataContextManager.CreateScoped())
      {
        var (boss, worker, hierarchy) = CreateHierarchy();
        var persons = ObjectBuilder.GetInstance<IHierarchyServices<Person>>();
        Assert.Equal(boss + "|" + worker, PathOf(worker));
        // The boss has exactly one subordinate, the worker.
        Assert.Equal(1, persons.GetHierarchyItem(hierarchy, boss).SubordinatesCount);

        var type = ObjectBuilder.GetInstance<IUnitTypeServices>().CreateNewUnitType("Biuro " + m_name, "B" + m_name, "biuro");
        var unit = ObjectBuilder.GetInstance<IUnitServices>().CreateNewUnit("Biuro " + m_name, null, "B" + m_name, null, "Kraków", "Rynek", "1", "31-000", type.Id);
        var units = ObjectBuilder.GetInstance<IHierarchyServices<Unit>>();
        var unitHierarchy = units.CreateNewHierarchy("Biura " + m_name).Id;
        units.AddNewItemToHierarchy(unitHierarchy, null, unit.Id);
        var workplaces = ObjectBuilder.GetInstance<IPersonServices>();
        // The worker is placed in the unit of the new unit hierarchy and is then found by login
        // name.
        workplaces.SetWorkPlace(worker, unitHierarchy, unit.Id);
        Assert.Equal(unit.Id, workplaces.GetWorkplace(m_name + "-w", unitHierarchy).Id);
      }

      // The hierarchy's id is read from the database after the first scope has ended, and it is
      // then removed in a scope of its own.
      var id = (int)VipBackEnd.Scalar("SELECT HPH_ID FROM HierarchyPersonHierarchy WHERE HPH_NAME = @p0", m_name);
      using (SimpleDataContextManager.CreateScoped())
      {
        var persons = ObjectBuilder.GetInstance<IHierarchyServices<Person>>();
        Assert.True(persons.RemoveHierarchy(id));
        Assert.Null(persons.GetHierarchyById(id));
      }
    }

    /// <summary>
    /// The second case puts a comma and spaces in the worker's last name, which the exported file
    /// must carry back intact.
    /// </summary>
    [Theory]
    [InlineData("Lis")]
    [InlineData("Lis, z domu Nowak")]
    public void ExportedPersonHierarchyIsImportedBack(string a_workerLastName)
    {
      var file = Path.GetTempFileName();
      int boss, worker;
      try
      {
        using (SimpleDataContextManager.CreateScoped())
        {
          (boss, worker, _) = CreateHierarchy(a_workerLastName);
          Assert.True(ObjectBuilder.GetInstance<IImportExportServices>().ExportPersonalHierarchies(file, out _));
        }
        // Only the hierarchy and its relations are deleted; the accounts stay. The import must
        // therefore rebuild the relation between the existing accounts, and the path check shows
        // they are matched to the same ids.
        VipBackEnd.Execute("DELETE FROM HierarchyPersonRelation WHERE HPR_HIERARCHY_ID IN (SELECT HPH_ID FROM HierarchyPersonHierarchy WHERE HPH_NAME = @p0); " +
                           "DELETE FROM HierarchyPersonHierarchy WHERE HPH_NAME = @p0", m_name);

        using (SimpleDataContextManager.CreateScoped())
          Assert.True(ObjectBuilder.GetInstance<IImportExportServices>().ImportPersonalHierarchies(file, out var message), message);
        Assert.Equal(boss + "|" + worker, PathOf(worker));
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void ImportFindsARelationThatIsAlreadyThere()
    {
      var file = Path.GetTempFileName();
      try
      {
        using (SimpleDataContextManager.CreateScoped())
        {
          var (boss, worker, hierarchy) = CreateHierarchy();
          // The relation refers to the persons by their ids as the file knows them (OldID), in the
          // hierarchy just created.
          var relation = new ImportExportPersonRelation { HierarchyID = hierarchy };
          relation.Master.OldID = boss;
          relation.Slave.OldID = worker;
          // The file is written line by line with each structure's own WriteEntityData: persons
          // first, then the hierarchy, then the relation.
          File.WriteAllLines(file, new[] {
            new ImportExportPerson { OldID = boss, PrimaryId = "P" + m_name, FirstName = "Jan", LastName = "Nowak" }.WriteEntityData(),
            new ImportExportPerson { OldID = worker, PrimaryId = "Q" + m_name, FirstName = "Ewa", LastName = "Lis" }.WriteEntityData(),
            new ImportExportHierarchy(m_name, false, false, hierarchy).WriteEntityData(),
            relation.WriteEntityData() });

          var import = ObjectBuilder.GetInstance<IImportExportServices>();
          // Importing data that is already stored must still succeed, and the relation must then
          // be found in the database.
          Assert.True(import.ImportPersonalHierarchies(file, out var message), message);
          Assert.True(import.IsPersonRelationInDB(relation));
        }
      }
      finally
      {
        File.Delete(file);
      }
    }
  }
}
