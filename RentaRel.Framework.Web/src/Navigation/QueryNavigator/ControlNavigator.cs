using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Framework.Web.Navigation.QueryNavigator
{
  /// <summary>
  /// Shows one step of a list of navigation steps at a time. The current step and its arguments travel in
  /// the query string (parameter <see cref="QueryKey"/>, encoded by the registered <see cref="IEncodeManager"/>);
  /// a step moving on redirects to the same page with the next step's arguments. Steps implementing
  /// <see cref="IControlState{T}"/> get their state loaded from and saved to the registered <see cref="IStateManager"/>.
  /// </summary>
  public class ControlNavigator : CompositeControl, INavigator
  {
    public const string QueryKey = "nav";

    public delegate string MoveToHandler(string a_strCurrentKey, ref QueryArgNavigation e);

    public delegate string MovePrevHandler(string a_strCurrentKey, ref QueryArgNavigation e);

    public delegate QueryArgNavigation CreateAgrument4FirstControlHandler();

    private readonly List<NavigateControl> m_navigateControls = new List<NavigateControl>();
    private Control m_current;
    private bool m_keepState = true;

    #region Events

    /// <summary>
    /// Gives the arguments of the first step when the page is opened without navigation arguments.
    /// </summary>
    public event CreateAgrument4FirstControlHandler CreateAgrument4FirstControl;

    /// <summary>
    /// Chooses the key of the step a forward move goes to.
    /// </summary>
    public event MoveToHandler MoveTo;

    /// <summary>
    /// Chooses the key of the step a backward move goes to.
    /// </summary>
    public event MovePrevHandler MovePrev;

    public event EventHandler<ControlEventArgs> LoadControl;

    #endregion

    #region Properties

    public List<NavigateControl> NavigateControls => m_navigateControls;

    /// <summary>
    /// When true, moving back drops the saved state of the step that is left.
    /// </summary>
    public bool RemoveDataFromPrevPages { get; set; }

    public int ControlIndex { get; private set; } = -1;

    /// <summary>
    /// Arguments the current step was opened with.
    /// </summary>
    public QueryArgNavigation CurrentArgument { get; private set; }

    public Control CurrentControl
    {
      get
      {
        EnsureChildControls();
        return m_current;
      }
    }

    public string PageID => Context.Request.Path;

    #endregion

    #region Query string form of the arguments

    public static string Serialize(QueryArgNavigation a_arg)
    {
      var fields = new List<string> { a_arg.Key, a_arg.CommandName };
      foreach (var pair in a_arg.Params)
      {
        fields.Add(pair.Key);
        fields.Add(pair.Value);
      }
      return fields.SerializationJoin();
    }

    public static QueryArgNavigation Deserialize(string a_value)
    {
      var fields = a_value.SerializationSplit();
      var arg = new QueryArgNavigation { Key = fields[0], CommandName = fields[1] };
      for (int i = 2; i + 1 < fields.Length; i += 2)
      {
        arg.Params[fields[i]] = fields[i + 1];
      }
      return arg;
    }

    /// <summary>
    /// Address of this page opening the step <paramref name="a_arg"/>.Key with <paramref name="a_arg"/>.
    /// </summary>
    public string GetNavigationUrl(QueryArgNavigation a_arg)
    {
      return Context.Request.Path + "?" + QueryKey + "=" + HttpUtility.UrlEncode(EncodeManagerFactory.Instance.Encode(Serialize(a_arg)));
    }

    #endregion

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      EnsureChildControls();
    }

    protected override void CreateChildControls()
    {
      Controls.Clear();
      var query = Context.Request.QueryString[QueryKey];
      QueryArgNavigation arg;
      if (string.IsNullOrEmpty(query))
      {
        arg = CreateAgrument4FirstControl?.Invoke() ?? new QueryArgNavigation();
        ControlIndex = 0;
      }
      else
      {
        arg = Deserialize(EncodeManagerFactory.Instance.Decode(query));
        ControlIndex = IndexOf(arg.Key);
      }
      CurrentArgument = arg;

      var step = m_navigateControls[ControlIndex];
      m_current = step.Path != null
        ? Page.LoadControl(step.Path)
        : (Control)Activator.CreateInstance(System.Type.GetType(step.TypeName + ", " + step.Assembly, true));
      m_current.ID = step.Key;
      if (m_current is ICBaseControl navigable)
      {
        navigable.Title = step.Title;
        navigable.QueryParams = query;
        navigable.OnMoveNext += OnStepMoveNext;
        navigable.OnMovePrev += OnStepMovePrev;
      }
      LoadState();
      // Before the step builds its children: the handlers set what they are built by.
      LoadControl?.Invoke(this, new ControlEventArgs(m_current));
      // A composite step builds its children before it joins the page: its OnInit and InitControl work on them.
      _ = (m_current as CompositeControl)?.Controls;
      Controls.Add(m_current);
      (m_current as ICBaseControl)?.InitControl(arg);
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // Once the steps' own PreRender has put their last values in their state.
      Page.PreRenderComplete += (a_sender, a_e) => SaveState();
    }

    #region Moving

    private void OnStepMoveNext(object a_sender, QueryArgNavigation a_arg)
    {
      a_arg = a_arg ?? new QueryArgNavigation();
      var currentKey = m_navigateControls[ControlIndex].Key;
      // A handler giving no key leaves the choice to the step's arguments and order.
      string key = MoveTo?.Invoke(currentKey, ref a_arg);
      if (string.IsNullOrEmpty(key))
      {
        key = !string.IsNullOrEmpty(a_arg.Key) ? a_arg.Key : m_navigateControls[ControlIndex].NextKey
              ?? m_navigateControls[Math.Min(ControlIndex + 1, m_navigateControls.Count - 1)].Key;
      }
      Navigate(key, a_arg);
    }

    private void OnStepMovePrev(object a_sender, QueryArgNavigation a_arg)
    {
      a_arg = a_arg ?? new QueryArgNavigation();
      var currentKey = m_navigateControls[ControlIndex].Key;
      string key = MovePrev?.Invoke(currentKey, ref a_arg);
      if (string.IsNullOrEmpty(key))
      {
        key = !string.IsNullOrEmpty(a_arg.Key) ? a_arg.Key : m_navigateControls[Math.Max(ControlIndex - 1, 0)].Key;
      }
      if (RemoveDataFromPrevPages)
      {
        m_keepState = false;
        StateManagerFactory.Instance.ClearState(UserId, PageUrl, currentKey);
      }
      Navigate(key, a_arg);
    }

    private void Navigate(string a_key, QueryArgNavigation a_arg)
    {
      IndexOf(a_key);
      a_arg.Key = a_key;
      SaveState();
      // A plain 302 (not Response.Redirect, which ends the request): the page still saves its state.
      Context.Response.StatusCode = 302;
      Context.Response.RedirectLocation = GetNavigationUrl(a_arg);
      Context.ApplicationInstance?.CompleteRequest();
    }

    private int IndexOf(string a_key)
    {
      var index = m_navigateControls.FindIndex(x => x.Key == a_key);
      if (index < 0)
      {
        throw new NavigationException("Nie znaleziono kontrolki nawigacji o kluczu '" + a_key + "'.");
      }
      return index;
    }

    #endregion

    #region State of the step

    private string UserId => UserSessionIdFactory.Instance.GetUserSessionId(Context.ApplicationInstance);

    private Uri PageUrl => new Uri(Context.Request.Url.GetLeftPart(UriPartial.Path));

    private static Type StateType(Control a_control)
    {
      return a_control.GetType().GetInterfaces()
        .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IControlState<>))
        ?.GetGenericArguments()[0];
    }

    private void LoadState()
    {
      var stateType = StateType(m_current);
      if (stateType == null)
      {
        return;
      }
      var key = m_navigateControls[ControlIndex].Key;
      var state = StateManagerFactory.Instance.LoadState(stateType, UserId, PageUrl, key)
                  ?? (IPersistedState)Activator.CreateInstance(stateType);
      typeof(IControlState<>).MakeGenericType(stateType).GetProperty("ControlState").SetValue(m_current, state);
    }

    private void SaveState()
    {
      var stateType = m_current == null || !m_keepState ? null : StateType(m_current);
      if (stateType == null)
      {
        return;
      }
      var state = (IPersistedState)typeof(IControlState<>).MakeGenericType(stateType).GetProperty("ControlState").GetValue(m_current);
      StateManagerFactory.Instance.SaveState(state, UserId, PageUrl, m_navigateControls[ControlIndex].Key);
    }

    #endregion
  }
}
