/*
 * Runs a list definition directly through ExecuteListQuery, with no list control, and checks what
 * comes back. It checks the rows, the resolved definition, the parent id handed to the SQL loader,
 * and the parameters exposed to formulas through the callback's context. The list comes from
 * ListTests.People, whose constructor also performs the registrations the query needs.
 */
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Formula;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformListsWeb
{
  /// <summary>
  /// A list run outside a list control (a form's combo box, tree or scheduler fills itself with its rows).
  /// </summary>
  [Collection("ObjectBuilder")]
  public class ListQueryTests
  {
    /// <summary>
    /// Parent supplying the ParentId that the list query hands to its loader.
    /// </summary>
    private sealed class Parent : IFilterParent
    {
      public object ParentId { get; set; }
      public object ParentVersionId { get; set; }
    }

    [Fact]
    public void GivesAllRowsInTheListsOrderAndItsParametersToItsFormulas()
    {
      var listId = new ListTests().People();
      // The temporary table exists only on the scope's connection, so both the setup SQL and the
      // query must run inside this using block.
      using (SimpleDataContextManager.CreateScoped())
      {
        DataContext.Current(SqlDataLoader.LIST_CONTEXT_NAME).ExecuteNonQuery(
          "CREATE TEMP TABLE list_people (\"ID\" int, \"NAME\" varchar(40)); INSERT INTO list_people VALUES (2, 'Piotr'), (1, 'Jan'), (3, 'Ewa')");
        IFormulaValueContext seen = null;

        var rows = listId.ExecuteListQuery(out var definition, new Parent { ParentId = 7 }, new FormulaValueContext(new FormulaConfiguration()),
          (a_context, a_definition) => seen = a_context, new System.Collections.Generic.Dictionary<string, object> { ["Kind"] = "x" });

        // Rows were inserted as ids 2, 1, 3 but come back as 1, 2, 3. All three come back even
        // though the list pages two at a time.
        Assert.Equal(new[] { "Jan", "Piotr", "Ewa" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));
        Assert.Equal(listId, definition.Id);
        Assert.Equal(7, ((SqlDataLoader)definition.DataLoaderDefinition.LoaderInstance).ParentId);
        // The callback captured the formula context; the dictionary passed to the query is stored
        // in its configuration under ListParameters.
        Assert.Equal("x", ((System.Collections.IDictionary)seen.Configuration.GetData("ListParameters"))["Kind"]);
      }
    }
  }
}
