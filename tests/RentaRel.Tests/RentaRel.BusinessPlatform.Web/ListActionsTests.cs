/*
 * These tests cover the web side of lists: the AsyncList handler answering a grid's requests,
 * rendering a list without a parent, and the Web configuration of list filter fields. The
 * constructor registers a security configuration proxy that returns only defaults and configures
 * the test languages. The form and list record action tests build this class just for those
 * registrations. Rows come from a temporary table created inside a scoped data context on the list
 * context.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.BusinessPlatform.Lists.Configuration;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;
using RentaRel.BusinessPlatform.Web.Controls.Handlers;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Tests.BusinessPlatformListsWeb;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb
{
  public class ListActionsTests
  {
    /// <summary>
    /// Supplies list definitions over the list_people table and shows or renders them.
    /// </summary>
    private readonly ListTests m_lists = new ListTests();

    /// <summary>The site's security settings, none configured (every member its type's default).</summary>
    private sealed class NoSecuritySettings : RealProxy
    {
      public NoSecuritySettings() : base(typeof(ISecurityWebConfiguration)) { }
      /// <summary>
      /// Answers every call on the security interface with its return type's default: a new
      /// instance for value types, and null for reference types and void.
      /// </summary>
      public override IMessage Invoke(IMessage a_message)
      {
        var call = (IMethodCallMessage)a_message;
        var type = ((MethodInfo)call.MethodBase).ReturnType;
        // No out arguments are returned, so the argument count is 0.
        return new ReturnMessage(type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null, null, 0, null, call);
      }
    }

    public ListActionsTests()
    {
      ObjectBuilder.RegisterInstance((ISecurityWebConfiguration)new NoSecuritySettings().GetTransparentProxy());
      Framework.Mvc.Configs.Registration<TestLanguagesConfig>.Configure();
    }

    /// <summary>What the AsyncList page answers the grid's request (status and body).</summary>
    private static string Ask(string a_query)
    {
      // Runs the handler directly on a new request, without any page. The answer is the status
      // code, a space, and the response output.
      var context = TestWeb.NewRequest("http://localhost/Pages/AsyncList.aspx?" + a_query);
      new AsyncListHandler().ProcessRequest(context);
      return context.Response.StatusCode + " " + context.Response.Output;
    }

    /// <summary>Six people in a temporary table.</summary>
    private static void People()
    {
      // Runs on the list data context, and only within the scope the caller opened.
      DataContext.Current(SqlDataLoader.LIST_CONTEXT_NAME).ExecuteNonQuery(
        "CREATE TEMP TABLE list_people (\"ID\" int, \"NAME\" varchar(40)); " +
        "INSERT INTO list_people VALUES (1, 'Jan'), (2, 'Piotr'), (3, 'Janina'), (4, 'Hanna'), (5, 'Ewa'), (6, 'Stefan')");
    }

    [Fact]
    public void AsyncListAnswersThePageAndOrderTheGridAsks()
    {
      var listId = m_lists.People();
      using (SimpleDataContextManager.CreateScoped())
      {
        People();
        // The list has to be shown once before the handler is asked for it.
        m_lists.Shown(listId);
        // Substring(4) removes the three-digit status and its space. Of the six names sorted
        // descending, the expected records are the third and fourth, so page 2 is the second page
        // of two rows.
        var answer = JObject.Parse(Ask("ListId=" + listId.Id + "&Page=2&Sort=NAME:desc&LogicalColumns=ID").Substring(4));
        Assert.Equal(6, (int)answer["totalCount"]);
        Assert.Equal(new[] { "Janina", "Jan" }, answer["records"].Select(r => (string)r["NAME"]));
        Assert.Equal(new[] { "ID" }, answer["logicalColumns"].Select(c => (string)c));
        // An unknown list id answers 404 with an empty body.
        Assert.Equal("404 ", Ask("ListId=" + Guid.NewGuid()));
      }
    }

    [Fact]
    public void AsyncListRefusesAListGuardedByARightTheUserLacks()
    {
      // The list is guarded by a right with a new random id, so the user cannot hold it and the
      // handler throws instead of answering.
      var listId = m_lists.People(new ConstantValue<VersionId>(new VersionId(Guid.NewGuid())));
      using (SimpleDataContextManager.CreateScoped())
      {
        People();
        Assert.Throws<UnauthorizedAccessException>(() => Ask("ListId=" + listId.Id));
      }
    }

    [Fact]
    public void ListWithNoParentRenders()
    {
      var list = m_lists.Shown(m_lists.People());
      // Rendering must still produce the grid wrapper when ParentId is null.
      list.ParentId = null;
      using (SimpleDataContextManager.CreateScoped())
      {
        People();
        Assert.Contains("<div id=\"people\" class=\"k-grid-wrapper\">", m_lists.Rendered(list));
      }
    }

    [Fact]
    public void WebElementGivesTheListsConfigurationWithEachFilterFieldsFlavour()
    {
      // The catalog holds only the lists web configuration provider, looked up by its full name in
      // the handler's assembly.
      var configurator = ApplicationConfigurator.Initialize(new TypeCatalog(typeof(AsyncListHandler).Assembly.GetType("RentaRel.BusinessPlatform.Web.Configuration.ListsWebConfigurationProvider")));
      try
      {
        configurator.Configure("Web");
        var boolFieldTemplate = ObjectBuilder.GetInstance<IListsConfiguration>().TypeReferenceTemplates.Single(t => t.Name == "BoolField");
        Assert.Equal((typeof(BoolFieldSpecificFlavour), typeof(BoolField)), (boolFieldTemplate.Type, boolFieldTemplate.CreatedType));
      }
      finally
      {
        // CleanUp runs in finally, so the composition is undone even when an assertion fails.
        ApplicationConfigurator.CleanUp();
      }
    }
  }
}
