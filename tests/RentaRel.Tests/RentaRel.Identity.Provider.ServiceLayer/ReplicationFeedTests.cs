/*
 * Round-trips replication versions. The first test creates a unit type and a unit, and gathers
 * what the unit-type and unit services report as modified since a moment. It writes them as an
 * Atom 1.0 feed, parses the feed back, and passes the unit's entry to ProcessVersion, then checks
 * that the database row returns to the published state. A second test seeds IntegrationEvent rows
 * by SQL and finds them through the events service by account pattern and date.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Text;
using System.Xml;
using global::Hierarchy.ServiceLayer;
using History.DomainModel;
using History.ServiceLayer.Versions;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Xunit;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// The user integration module. The replication feed between VIP instances: the versions the hierarchy services publish since a moment, sent
  /// as an Atom feed and applied by the receiving services as the feed consumers apply them.
  /// </summary>
  [Collection("VipDatabase")]
  public class ReplicationFeedTests : IDisposable
  {
    /// <summary>
    /// This value is used as the unit type symbol, the unit primary ID and the event account name,
    /// and Dispose and the finally block delete by it.
    /// </summary>
    private readonly string m_name = "feed-" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public ReplicationFeedTests()
    {
      VipBackEnd.EnsureReady();
    }

    public void Dispose()
    {
      VipBackEnd.Execute("DELETE FROM HierarchyUnit WHERE HU_PRIMARY_ID = @p0; DELETE FROM HierarchyUnitType WHERE HUT_SYMBOL = @p0", m_name);
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_CHANGES LIKE @p0", "%" + m_name + "%");
    }

    [Fact]
    public void PublishedUnitChangeIsAppliedByTheReceivingSide()
    {
      // Setting the start a minute back keeps everything this test writes after the cut-off.
      var start = DateTime.UtcNow.AddMinutes(-1);
      int unitId;
      var feed = new StringBuilder();
      using (SimpleDataContextManager.CreateScoped())
      {
        var type = ObjectBuilder.GetInstance<IUnitTypeServices>().CreateNewUnitType("Filia " + m_name, m_name, "filia");
        unitId = ObjectBuilder.GetInstance<IUnitServices>().CreateNewUnit("Filia Gdańsk", null, m_name, null, "Gdańsk", "Długa", "1", "80-000", type.Id).Id;
        // The services also implement IVersionProvider, and unit types come first in the feed.
        var items = ((IVersionProvider)ObjectBuilder.GetInstance<IUnitTypeServices>()).GetModifiedObjects(start)
          .Concat(((IVersionProvider)ObjectBuilder.GetInstance<IUnitServices>()).GetModifiedObjects(start));
        using (var writer = XmlWriter.Create(feed))
          new SyndicationFeed(items).SaveAsAtom10(writer);
      }

      // The unit type's insert is in the change history with what it was given.
      Assert.Equal(1L, VipBackEnd.Scalar("SELECT COUNT(*) FROM HistoryItem WHERE HI_CHANGES LIKE @p0", "%Filia " + m_name + "%"));

      // The receiving side holds an older state of the unit.
      VipBackEnd.Execute("UPDATE HierarchyUnit SET HU_NAME = 'stara nazwa' WHERE HU_ID = @p0", unitId);
      // The feed was saved before this UPDATE, so its unit entry still holds the published name.
      var received = SyndicationFeed.Load(XmlReader.Create(new StringReader(feed.ToString()))).Items.ToList();
      Assert.Contains(received, a_item => a_item.Title.Text == typeof(global::Hierarchy.DomainModel.UnitType).FullName);
      // Each entry is titled with the domain type's full name and carries the DTO as XML content.
      // Single demands exactly one unit entry with this ID.
      var unitItem = received.Single(a_item => a_item.Title.Text == typeof(global::Hierarchy.DomainModel.Unit).FullName
                                               && ((XmlSyndicationContent)a_item.Content).ReadContent<UnitDT>().Id == unitId);
      // The summary holds the Operation as its integer text.
      Assert.Equal(Operation.Added, (Operation)int.Parse(unitItem.Summary.Text));

      // The entry is applied as Modified although it was published as Added. An empty result is
      // expected, and the name is rewritten from the feed.
      using (SimpleDataContextManager.CreateScoped())
        Assert.Empty(((IVersionProvider)ObjectBuilder.GetInstance<IUnitServices>()).ProcessVersion((XmlSyndicationContent)unitItem.Content, Operation.Modified));
      Assert.Equal("Filia Gdańsk", VipBackEnd.Scalar("SELECT HU_NAME FROM HierarchyUnit WHERE HU_ID = @p0", unitId));
    }

    [Fact]
    public void IntegrationEventsAreFoundByAccountAndPeriod()
    {
      // Both rows share one identifier. The second row is three days old, so the date filter below
      // leaves it out.
      VipBackEnd.Execute("INSERT INTO IntegrationEvent (IE_IDENTIFIER, IE_DATE, IE_ACCOUNT_NAME, IE_SOURCE, IE_EXCEPTION) VALUES " +
                         "(@p0, now(), @p1, 'Kadry', 'błąd importu'), (@p0, now() - interval '3 days', @p1, 'Kadry', 'stary błąd')", Guid.NewGuid(), m_name);
      try
      {
        using (SimpleDataContextManager.CreateScoped())
        {
          var events = ObjectBuilder.GetInstance<global::UserIntegration.ServiceLayer.IEventsServices>();
          // The first eight characters of m_name plus "*" match this test's account name. From one
          // day back only the newer row qualifies, so total is 1.
          var found = events.Find(null, m_name.Substring(0, 8) + "*", DateTime.Now.AddDays(-1), null, 0, 10, "Date", false, out var total).ToList();
          Assert.Equal(1, total);
          Assert.Equal("błąd importu", events.Get(found[0].Id).Exception);
        }
      }
      finally
      {
        VipBackEnd.Execute("DELETE FROM IntegrationEvent WHERE IE_ACCOUNT_NAME = @p0", m_name);
      }
    }
  }
}
