/*
 * Exercises the custom-attribute services against PostgreSQL. Each test instance inserts an
 * object-type row keyed by a new Guid, defines attributes on it through
 * IAttributeConfigurationServices, then sets, reads, deletes, lays out or replicates them through
 * IAttributeServices. Every service call runs inside a SimpleDataContextManager scope of its own,
 * and the stored rows are checked directly with VipBackEnd.Scalar. xUnit builds a new instance for
 * every test, so the constructor and Dispose bracket each test: the object type inserted before is
 * removed after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Syndication;
using Attribute.DomainModel;
using Attribute.ServiceLayer.DataTransfer;
using Attribute.ServiceLayer.Interfaces;
using Attribute.ServiceLayer.Utils;
using Attribute.ServiceLayer.Utils.Designer;
using History.ServiceLayer.Interface;
using History.ServiceLayer.Versions;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Xunit;
using AttributeEvents = Attribute.DomainModel.Events.DomainEvents;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// Custom attributes through RentaRel.Identity.Provider.ServiceLayer's services on PostgreSQL: a definition for an object type, values of an
  /// object, the history of a changed value, and the values the rules refuse.
  /// </summary>
  public class AttributeTests : IDisposable
  {
    /// <summary>
    /// A new Guid per test keeps one test's definitions and values apart from those of the other
    /// tests and of earlier runs.
    /// </summary>
    private readonly Guid m_objectType = Guid.NewGuid();

    public AttributeTests()
    {
      // The back end is made ready before the object-type row is inserted.
      VipBackEnd.EnsureReady();
      // Object types are set up in the database; the services define attributes on them.
      VipBackEnd.Execute("INSERT INTO AttributeObjectType (AOT_OBJECT_TYPE, AOT_TYPE_NAME, AOT_DESCRIPTION) VALUES (@p0, 'Konto', 'Konto użytkownika')", m_objectType);
    }

    public void Dispose()
    {
      // The history rows are deleted first. The subquery finds them only through items, templates
      // and the object type, so it needs those rows still in place.
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_TYPE = 'Attribute.DomainModel.AttributeItem' AND HI_OBJECT_ID IN " +
                         "(SELECT AI_ID FROM AttributeItem JOIN AttributeTemplate ON ATPL_ID = AI_TEMPLATE_ID JOIN AttributeObjectType ON AOT_ID = ATPL_OBJECT_TYPE_ID WHERE AOT_OBJECT_TYPE = @p0)", m_objectType);
      VipBackEnd.Execute("DELETE FROM AttributeObjectType WHERE AOT_OBJECT_TYPE = @p0", m_objectType);
    }

    /// <summary>
    /// Stores one value of object "7" of this test's type in a scope of its own. The result maps an
    /// attribute name to the domain event that refused its value; it is empty when the value was
    /// taken.
    /// </summary>
    private Dictionary<string, DomainModelEvents.DomainEvent> Set(string a_name, string a_value)
    {
      using (SimpleDataContextManager.CreateScoped())
        return ObjectBuilder.GetInstance<IAttributeServices>().UpdateAttributesItem(m_objectType, "7", new Dictionary<string, string> { { a_name, a_value } });
    }

    [Fact]
    public void DefinedAttributeTakesAValueAndItsChangeIsRecorded()
    {
      using (SimpleDataContextManager.CreateScoped())
      {
        var configuration = ObjectBuilder.GetInstance<IAttributeConfigurationServices>();
        // The 200 passed here is the limit that makes "201" fail with MaxValue in the refusal
        // test.
        Assert.NotNull(configuration.AddAttribute(m_objectType, "Pokój", "numer pokoju", true, true, AttributeTypeFactory.Type.Int, "liczba", "", 200, 100, null));
        // The second definition on the type gets index 2. The choice list "parter|I" separates its
        // options with '|'.
        Assert.Equal(2, configuration.AddAttribute(m_objectType, "Piętro", "", true, false, AttributeTypeFactory.Type.Choice, "wybór", "", null, null, "parter|I").Index);
      }

      Assert.Empty(Set("Pokój", "101"));
      // This overwrites 101 with 102, so the item gets a change that its history records.
      Assert.Empty(Set("Pokój", "102"));
      Assert.Empty(Set("Piętro", "I"));

      using (SimpleDataContextManager.CreateScoped())
      {
        var attributes = ObjectBuilder.GetInstance<IAttributeServices>().GetAttributes(m_objectType, "7", true, null);
        // The templates come back in the order they were defined, each with the value this object
        // holds.
        Assert.Equal(new[] { "Pokój=102", "Piętro=I" }, attributes.Select(a_template => a_template.Name + "=" + a_template.Item.Value));
        var itemId = attributes[0].Item.Id;
        // The first history page of up to 10 entries, ordered by "Created". The two sets of Pokój
        // give a total of 2, and the entry returned first names both the old value 101 and the new
        // value 102.
        var history = ObjectBuilder.GetInstance<IHistoryService>().GetHistoryItems(itemId, "Attribute.DomainModel.AttributeItem", 0, 10, "Created", false, out var total).ToList();
        Assert.Equal(2, total);
        Assert.Contains("Poprzednia wartość: 101, aktualnie: 102", history[0].Changes);
      }
    }

    [Fact]
    public void ValuesOutsideTheDefinitionAreRefusedAndNothingIsStored()
    {
      // The minute's margin lets the feed below include the definitions made just after this line.
      var start = DateTime.UtcNow.AddMinutes(-1);
      using (SimpleDataContextManager.CreateScoped())
      {
        var configuration = ObjectBuilder.GetInstance<IAttributeConfigurationServices>();
        configuration.AddAttribute(m_objectType, "Pokój", "", true, true, AttributeTypeFactory.Type.Int, "liczba", "", 200, 100, null);
        configuration.AddAttribute(m_objectType, "Piętro", "", true, false, AttributeTypeFactory.Type.Choice, "wybór", "", null, null, "parter|I");
        // A second attribute of the same name is refused.
        Assert.Null(configuration.AddAttribute(m_objectType, "Pokój", "", true, false, AttributeTypeFactory.Type.Bool, "tak/nie", "", null, null, null));
      }

      // Refusals are compared by reference to the shared event objects. "201" exceeds the 200
      // limit, "sto" is not an integer, "" is an empty value, and "II" is not among the options
      // "parter|I".
      Assert.Same(AttributeEvents.MaxValue, Set("Pokój", "201")["Pokój"]);
      Assert.Same(AttributeEvents.IncorrectTypeValue, Set("Pokój", "sto")["Pokój"]);
      Assert.Same(AttributeEvents.EmptyValue, Set("Pokój", "")["Pokój"]);
      Assert.Same(AttributeEvents.AttributeChoiceDontExist, Set("Piętro", "II")["Piętro"]);
      // None of the refused values left an item row for this type. COUNT(*) comes back as a long,
      // hence 0L.
      Assert.Equal(0L, VipBackEnd.Scalar("SELECT COUNT(*) FROM AttributeItem JOIN AttributeTemplate ON ATPL_ID = AI_TEMPLATE_ID " +
                                         "JOIN AttributeObjectType ON AOT_ID = ATPL_OBJECT_TYPE_ID WHERE AOT_OBJECT_TYPE = @p0", m_objectType));

      // The replication feed publishes the definitions made since the start (and no values: none was stored).
      using (SimpleDataContextManager.CreateScoped())
      {
        // Feed entries are told apart by their title, which is the full type name. Each template
        // entry's XML content is read back as an AttributeTemplateDT.
        var feed = ((IVersionProvider)ObjectBuilder.GetInstance<IAttributeServices>()).GetModifiedObjects(start)
          .Where(a_item => a_item.Title.Text == typeof(AttributeTemplate).FullName)
          .Select(a_item => ((XmlSyndicationContent)a_item.Content).ReadContent<AttributeTemplateDT>().Name).ToList();
        Assert.Contains("Pokój", feed);
        Assert.Contains("Piętro", feed);
      }
    }

    [Fact]
    public void DefinitionDeletedInTheFeedIsRemoved()
    {
      var start = DateTime.UtcNow.AddMinutes(-1);
      using (SimpleDataContextManager.CreateScoped())
        ObjectBuilder.GetInstance<IAttributeConfigurationServices>().AddAttribute(m_objectType, "Pokój", "", true, false, AttributeTypeFactory.Type.Int, "liczba", "", null, null, null);
      using (SimpleDataContextManager.CreateScoped())
      {
        var feed = (IVersionProvider)ObjectBuilder.GetInstance<IAttributeServices>();
        // Single picks the one template entry named Pokój. It would throw if the feed held none or
        // two.
        var item = feed.GetModifiedObjects(start).Single(a_item => a_item.Title.Text == typeof(AttributeTemplate).FullName && ((XmlSyndicationContent)a_item.Content).ReadContent<AttributeTemplateDT>().Name == "Pokój");
        // Applying a Delete operation from the feed removes the template just as a replicated
        // deletion would.
        feed.ProcessVersion((XmlSyndicationContent)item.Content, History.DomainModel.Operation.Delete);
      }
      Assert.Equal(0L, VipBackEnd.Scalar("SELECT COUNT(*) FROM AttributeTemplate JOIN AttributeObjectType ON AOT_ID = ATPL_OBJECT_TYPE_ID WHERE AOT_OBJECT_TYPE = @p0", m_objectType));
    }

    [Fact]
    public void OptionalChoiceGivenNoValueKeepsItsChoice()
    {
      using (SimpleDataContextManager.CreateScoped())
        ObjectBuilder.GetInstance<IAttributeConfigurationServices>().AddAttribute(m_objectType, "Piętro", "", true, false, AttributeTypeFactory.Type.Choice, "wybór", "", null, null, "parter|I");

      Assert.Empty(Set("Piętro", "I"));
      // Piętro was defined with its second flag false, unlike Pokój, whose empty value was
      // refused. A null value for it leaves the stored "I" in place.
      Assert.Empty(Set("Piętro", null));
      using (SimpleDataContextManager.CreateScoped())
        Assert.Equal("I", ObjectBuilder.GetInstance<IAttributeServices>().GetAttributes(m_objectType, "7", true, null).Single().Item.Value);
    }

    [Fact]
    public void ValuesOfADeletedObjectAreRemoved()
    {
      using (SimpleDataContextManager.CreateScoped())
        ObjectBuilder.GetInstance<IAttributeConfigurationServices>().AddAttribute(m_objectType, "Pokój", "", true, false, AttributeTypeFactory.Type.Int, "liczba", "", null, null, null);
      Assert.Empty(Set("Pokój", "101"));

      int itemId;
      using (SimpleDataContextManager.CreateScoped())
      {
        var attributes = ObjectBuilder.GetInstance<IAttributeServices>();
        itemId = attributes.GetAttributes(m_objectType, "7", true, null).Single().Item.Id;
        // The item id is read before the deletion, because afterwards the object has no item to
        // read it from.
        attributes.DeleteAttributes_WCF(m_objectType, "7");
      }
      // Dispose finds history rows only through existing items, so the deleted item's history is
      // removed here by its id.
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_TYPE = 'Attribute.DomainModel.AttributeItem' AND HI_OBJECT_ID = @p0", itemId);
      using (SimpleDataContextManager.CreateScoped())
        Assert.Null(ObjectBuilder.GetInstance<IAttributeServices>().GetAttributes(m_objectType, "7", true, null).Single().Item);
    }

    [Fact]
    public void LayoutOfTheObjectTypeIsStoredThenReplaced()
    {
      var column = new Column();
      column.Attributes.Add(new AttributeInfo("Pokój"));
      var group = new GroupingElement("Biuro");
      group.Columns.Add(column);
      var layout = new Layout();
      layout.Elements.Add(group);
      using (SimpleDataContextManager.CreateScoped())
        ObjectBuilder.GetInstance<IAttributeServices>().UpdateAttributesLayout(m_objectType, layout);
      // The second call sends the same layout with one more element. The stored count of 2 shows
      // that the second layout replaced the first rather than adding to it.
      layout.Elements.Add(new NonGroupingElement());
      using (SimpleDataContextManager.CreateScoped())
        ObjectBuilder.GetInstance<IAttributeServices>().UpdateAttributesLayout(m_objectType, layout);

      using (SimpleDataContextManager.CreateScoped())
      {
        // The stored layout comes back as a serialized body and is deserialized into a Layout
        // before it is checked.
        var stored = Serializer.Deserialize<Layout>(ObjectBuilder.GetInstance<IAttributeServices>().GetAttributesLayout(m_objectType).Body);
        Assert.Equal(2, stored.Elements.Count);
        Assert.Equal("Pokój", ((GroupingElement)stored.Elements[0]).Columns[0].Attributes[0].Name);
      }
    }
  }
}
