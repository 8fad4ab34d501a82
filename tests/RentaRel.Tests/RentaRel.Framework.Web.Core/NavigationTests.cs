/*
 * Tests the web navigation layer. Argument objects must survive a trip through a StateBag in
 * string form, the database state manager must keep only the last state saved per step, and
 * ControlNavigator must move between two steps over simulated requests while keeping each step's
 * state. The static constructor registers a Base64 encoder, a fixed session user and an in-memory
 * state store in ObjectBuilder before any test runs. Each simulated request replaces
 * HttpContext.Current and takes its query from the redirect the previous step caused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Npgsql;
using System.Web;
using System.Web.UI;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Attributes;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Navigation.QueryNavigator.StateManager;
using Xunit;
using IStateManager = RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IStateManager;

namespace RentaRel.Tests.RentaRelFrameworkWebCore
{
  [StringSerializable]
  public class StepArgs : EventArgNavigation
  {
  }

  public class SearchState : IPersistedState
  {
    public string Name { get; set; }
  }

  /// <summary>
  /// A navigation step as the navigator builds it: it records the arguments it was opened with and keeps a
  /// saved state.
  /// </summary>
  public class SearchStep : Control, ICBaseControl, IControlState<SearchState>
  {
    public event EventHandler<QueryArgNavigation> OnMoveNext;
    public event EventHandler<QueryArgNavigation> OnMovePrev;
    public string QueryParams { get; set; }
    public string Title { get; set; }
    public SearchState ControlState { get; set; }
    public QueryArgNavigation Opened { get; private set; }
    /// <summary>
    /// Both methods invoke their event directly, so calling them while no handler is attached
    /// throws NullReferenceException.
    /// </summary>
    public void MoveNext(QueryArgNavigation a_e) => OnMoveNext(this, a_e);
    public void MovePrev(QueryArgNavigation a_e) => OnMovePrev(this, a_e);
    /// <summary>
    /// Only records the argument, so tests read through Opened what the step was opened with.
    /// </summary>
    public void InitControl(QueryArgNavigation a_NavigationArg) => Opened = a_NavigationArg;
  }

  public class DetailsStep : SearchStep
  {
  }

  public class NavigationTests
  {
    private class PlainEncoder : IEncodeManager
    {
      /// <summary>
      /// Base64 over UTF-8 is reversible, so Decode(Encode(s)) returns s.
      /// </summary>
      public string Encode(string a_strValue) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(a_strValue));
      public string Decode(string a_strValue) => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(a_strValue));
    }

    private class FixedUser : IUserSessionIdManager
    {
      public string GetUserSessionId(HttpApplication a_App) => "user008";
    }

    private class MemoryStates : IStateManager
    {
      /// <summary>
      /// States are keyed by user id, URL and key joined into one string, so saving again under the
      /// same three overwrites the earlier state.
      /// </summary>
      private readonly Dictionary<string, IPersistedState> m_states = new Dictionary<string, IPersistedState>();
      public IPersistedState LoadState(Type a_oType, string a_strUserID, Uri a_strUrl, string a_strKey) =>
        m_states.TryGetValue(a_strUserID + a_strUrl + a_strKey, out var state) ? state : null;
      public void SaveState(IPersistedState a_Object, string a_strUserID, Uri a_strUrl, string a_strKey) =>
        m_states[a_strUserID + a_strUrl + a_strKey] = a_Object;
      public void Clear(string a_strUserID, Uri a_strUrl) => throw new NotSupportedException();
      public void ClearAll(string a_strUserID) => throw new NotSupportedException();
      public void ClearState(string a_strUserID, Uri a_strUrl, string a_strKey) => m_states.Remove(a_strUserID + a_strUrl + a_strKey);
    }

    static NavigationTests()
    {
      ObjectBuilder.RegisterInstance<IEncodeManager>(new PlainEncoder());
      ObjectBuilder.RegisterInstance(typeof(IUserSessionIdManager), "AppSession", new FixedUser(), Scope.Singleton);
      ObjectBuilder.RegisterInstance<IStateManager>(new MemoryStates());
    }

    [Fact]
    public void NavigationStateKeepsDataThroughTheStringForm()
    {
      var bag = new StateBag();
      // The assertions expect a string to be stored under nav and every checked field to come back
      // from it.
      new StepArgs { CommandName = "Edit", RowIndex = "3", ControlIndex = 1, Data = "unit:42" }.Serialize(bag, "nav");

      var read = EventArgNavigationAbstract.Deserialize<StepArgs>(bag, "nav");

      Assert.IsType<string>(bag["nav"]);
      Assert.Equal("Edit", read.CommandName);
      Assert.Equal(1, read.ControlIndex);
      Assert.Equal("unit:42", read.Data);
    }

    [Fact]
    public void LongsAreReadAsDecimal()
    {
      Assert.Equal(10L, RentaRel.Framework.Web.Core.StringSerialization.Deserialize<long>("10"));
    }

    [Fact]
    public void DatabaseStateManagerKeepsTheLastStateOfAStepUntilCleared()
    {
      using (var connection = new NpgsqlConnection(ConfigurationManagerConnection()))
      using (var command = new NpgsqlCommand(File.ReadAllText(SchemaPath()), connection))
      {
        // Runs the schema script before the manager is used, so the state table exists.
        connection.Open();
        command.ExecuteNonQuery();
      }
      var states = new DatabaseStateManager();
      var page = new Uri("http://localhost/app/page.aspx");
      // Two saves go under the same user, page and key, so the load must return the second.
      states.SaveState(new SearchState { Name = "Nowak" }, "user008db", page, "SearchStep");
      states.SaveState(new SearchState { Name = "Kowal" }, "user008db", page, "SearchStep");

      Assert.Equal("Kowal", ((SearchState)states.LoadState(typeof(SearchState), "user008db", page, "SearchStep")).Name);
      // ClearAll drops every state of the user, so the same load then returns null.
      states.ClearAll("user008db");
      Assert.Null(states.LoadState(typeof(SearchState), "user008db", page, "SearchStep"));
    }

    private static string ConfigurationManagerConnection() =>
      System.Configuration.ConfigurationManager.ConnectionStrings["WebStateDb"].ConnectionString;

    /// <summary>
    /// CallerFilePath fills in this source file's path at compile time, so the script is found
    /// relative to the source tree rather than the working directory.
    /// </summary>
    private static string SchemaPath([CallerFilePath] string a_thisFile = null) =>
      Path.Combine(Path.GetDirectoryName(a_thisFile), "..", "..", "..", "RentaRel.Framework.Web", "sql", "navigation_state.sql");

    /// <summary>
    /// One request of the page: the navigator with a search and a details step, opened at the given query.
    /// </summary>
    private static ControlNavigator Request(string a_query)
    {
      // Each call builds a new HttpContext for page.aspx with the given query and makes it
      // current; the response writes into a throwaway StringWriter.
      HttpContext.Current = new HttpContext(new HttpRequest("page.aspx", "http://localhost/app/page.aspx", a_query), new HttpResponse(new StringWriter()));
      var navigator = new ControlNavigator();
      // This supplies the argument start=1 that the first request hands to the search step; steps
      // are keyed and titled by their simple type name.
      navigator.CreateAgrument4FirstControl += () => new QueryArgNavigation { Params = { { "start", "1" } } };
      foreach (var type in new[] { typeof(SearchStep), typeof(DetailsStep) })
      {
        navigator.NavigateControls.Add(new NavigateControl { Assembly = type.Assembly.FullName, TypeName = type.FullName, Key = type.Name, Title = type.Name });
      }
      return navigator;
    }

    /// <summary>
    /// Moving a step ends in a redirect. Its relative location is made absolute only so that Uri
    /// can parse it, and its query, without the leading ?, becomes the next request's query.
    /// </summary>
    private static string QueryOfRedirect() => new Uri("http://localhost" + HttpContext.Current.Response.RedirectLocation).Query.TrimStart('?');

    [Fact]
    public void NavigatorMovesBetweenStepsWithArgumentsAndKeepsTheirState()
    {
      var search = (SearchStep)Request(string.Empty).CurrentControl;
      Assert.Equal("1", search.Opened.Params["start"]);
      // The state changed here is what the last request checks: returning with MovePrev must bring
      // Name back from the state store.
      search.ControlState.Name = "Kowal";
      search.MoveNext(new QueryArgNavigation { Params = { { "ID", "7" } } });

      var details = (DetailsStep)Request(QueryOfRedirect()).CurrentControl;
      Assert.Equal("7", details.Opened.Params["ID"]);
      Assert.Equal("DetailsStep", details.Title);
      details.MovePrev(new QueryArgNavigation());

      var back = (SearchStep)Request(QueryOfRedirect()).CurrentControl;
      Assert.Equal("Kowal", back.ControlState.Name);
    }
  }
}
