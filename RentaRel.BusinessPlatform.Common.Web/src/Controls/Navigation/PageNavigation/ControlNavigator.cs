using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.PageNavigation;
using RentaRel.BusinessPlatform.Common.Web.Exceptions;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation.PageNavigation
{
	/// <summary>
	/// Klasa ControlNavigator stanowi implementację obiektu umożliwiającego nawigację
	/// pomiędzy kontrolkami stron ASP.Net na poziomie logicznym.
	/// </summary>
	[
		ToolboxData("<{0}:ControlNavigator runat=server></{0}:ControlNavigator>")
		, ParseChildren(true, "NavigateControls")
	]
	public class ControlNavigator : BaseWebControl, INavigator
	{
		/// <summary>
		/// Shared by every navigator in the process and keyed by assembly plus type name, so the
		/// type scan runs once per type.
		/// </summary>
		private static readonly ConcurrentDictionary<string, TypeDescr> Types = new ConcurrentDictionary<string, TypeDescr>();

		protected Table m_MainTable;
		protected int m_MainTableCellPadding;
		protected int m_MainTableCellSpacing = 3;

		protected UCBaseControl m_CurrentControl;
		protected int m_ControlIndex;
		protected int m_FirstControlIndex;
		protected ArrayList m_arlNavigateControls = new ArrayList();
		protected bool m_InitCtrlAfterMovePrev = false;

		//nawigacja
		protected System.Collections.Generic.Stack<int> m_NavigationPath = new System.Collections.Generic.Stack<int>();

		public delegate EventArgNavigation CreateAgrument4FirstControlHandler();

		public delegate int MovePrevHandler(int a_nCurrIndx, ref EventArgNavigation a_e);

		public delegate int MoveToHandler(int a_nCurrIndx, ref EventArgNavigation a_e);

		public delegate int SwitchCurrentHandler(int a_nCurrIndx, ref EventArgNavigation a_e);

		public event CreateAgrument4FirstControlHandler CreateAgrument4FirstControl;

		/// <summary>
		/// Zdarzenie występujące w momencie wywołania metody MoveTo klasy ControlNavigator.
		/// </summary>
		public event MoveToHandler MoveTo;

		/// <summary>
		/// Zdarzenie występujące w momencie wywołania metody MovePrev klasy ControlNavigator.
		/// </summary>
		public event MovePrevHandler MovePrev;

		/// <summary>
		/// Zdarzenie występujące w momencie wywołania metody SwitchCurrent klasy ControlNavigator.
		/// </summary>
		public event SwitchCurrentHandler SwitchCurrent;

		/// <summary>
		/// Grubość przestrzeni wewnątrz komórki w tabeli głównej kontrolki.
		/// </summary>
		public int MainTableCellPadding
		{
			get { return m_MainTableCellPadding; }
			set { m_MainTableCellPadding = value; }
		}
		
		public int MainTableCellSpacing
		{
			get { return m_MainTableCellSpacing; }
			set { m_MainTableCellSpacing = value; }
		}

		/// <summary>
		/// Przy MovePrev - true: init contorolki.
		/// </summary>
		public bool InitCtrlAfterMovePrev { get { return m_InitCtrlAfterMovePrev; } set { m_InitCtrlAfterMovePrev = value; } }

		public UCBaseControl CurrentControl { get { return m_CurrentControl; } }

		protected ICBaseControl CurrentNavigControl
		{
			get { return m_CurrentControl; }
		}

		/// <summary>
		/// Lista kolekji typu <see cref="NavigateControl"/>.
		/// </summary>
		public ArrayList NavigateControls { get { return m_arlNavigateControls; } }

		/// <summary>
		/// Aktualny index w liście NavigateControl.
		/// </summary>
		public int ControlIndex
		{
			get
			{
				// Zero counts as "not set", so an index of zero is always read back from view
				// state.
				if (m_ControlIndex != 0)
					return m_ControlIndex;
				if (this.ViewState["ControlIndex"] != null)
					return (int)this.ViewState["ControlIndex"];
				else
					return 0;
			}
			set { m_ControlIndex = value; this.ViewState["ControlIndex"] = value; }
		}

		public int FirstControlIndex
		{
			get { return m_FirstControlIndex; }
			set { m_FirstControlIndex = value; }
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// The path must be restored before the current control is loaded on postback.
			this.InitNavigationPath();
			if (this.Page.IsPostBack)
				this.LoadNavigateControl();
			//Navigation Control OnLoad
			else if (NavigateControls.Count > 0)
				this.m_NavigationPath.Push(m_FirstControlIndex);
			else
				throw new NavigationException("No controls in ControlNavigator!");
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The current control gets a chance to store its state before the path is written out.
			if (this.CurrentNavigControl is ICExtendedNavigable)
				((ICExtendedNavigable)this.CurrentNavigControl).PreSaveState();

			// No control was loaded during this request, so the first control is loaded and
			// started here.
			if (m_CurrentControl == null)	//it's the first load
			{
				this.LoadNavigateControl();
				EventArgNavigation e_arg = this.CreateAgrument4FirstControl == null ?
					new EventArgNavigation() :
					this.CreateAgrument4FirstControl();
				// A handler that returns null is treated as a bad query string.
				if (e_arg == null)
					throw new QueryStringException(CommonWeb.CreateArgument4FirstControlZwrocilWartoscNullBycMozePodanyQueryStringJestNieprawidlowy);
				e_arg.ControlIndex = m_NavigationPath.Peek();
				e_arg.IsFirst = true;
				this.CurrentNavigControl.InitControl(e_arg);
				this.CurrentNavigControl.IsControlPostBack = false;
			}

			// Always runs last, so every change made to the path during the request is kept.
			this.SaveNavigationPath();
		}

		/// <summary>
		/// Dodanie linii pod paskiem nawigacji.
		/// </summary>
		/// <param name="a_Table"></param>
		protected virtual void AddRowUnderNavigationBar(Table a_Table)
		{	// virtual
		}
		#region Events
		/// <summary>
		/// Zdarzenie przechwytywane w metodzie <see cref="LoadNavigateControl"/>.
		/// </summary>
		/// <param name="sender">Źródło zdarzenia.</param>
		/// <param name="e">Parametry zdarzenia.</param>
		private void CurrentNavigControl_OnSwitchCurrent(object sender, EventArgNavigation e)
		{
			// The current control is replaced rather than pushed: the top of the stack is swapped,
			// so going back skips it.
			this.Controls.Remove(m_CurrentControl);
			this.ControlIndex = this.SwitchCurrent != null ?
				this.SwitchCurrent(this.m_NavigationPath.Peek(), ref e) :
				this.m_NavigationPath.Peek() + 1;
			// Only the upper bound is checked; the index comes from SwitchCurrent or is the
			// current index plus one.
			if (this.NavigateControls.Count <= this.ControlIndex)
				throw new NavigationException("Navigation Index out of range.");
			m_NavigationPath.Pop();
			m_NavigationPath.Push(ControlIndex);
			this.LoadNavigateControl();
			e.ControlIndex = this.m_NavigationPath.Peek();
			e.IsFirst = this.ControlIndex == this.m_FirstControlIndex;
			e.IsLast = this.ControlIndex == this.m_arlNavigateControls.Count - 1;
			this.CurrentNavigControl.InitControl(e);
			this.CurrentNavigControl.IsControlPostBack = false;
		}

		/// <summary>
		/// Zdarzenie przechwytujące wywołanie metody MoveNext (jako zdarzenie) obiektu <see cref="m_CurrentControl"/>.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Parametry zdarzenia.</param>
		protected void CurrentControl_OnMoveNext(object sender, EventArgNavigation e)
		{
			// A caller may pass null; a fresh argument lets the handlers below set their values.
			if (e == null)
				e = new EventArgNavigation();
			this.Controls.Remove(m_CurrentControl);
			// Kept so it can be put back if the new control cancels the move.
			var curr = m_CurrentControl;
			int currIndx = m_NavigationPath.Peek();
			// Wywołajme zdarzenie MoveTo
			if (MoveTo != null)
			{
				currIndx = MoveTo(currIndx, ref e);
			}
			else
			{
				currIndx++;
			}
			this.ControlIndex = currIndx;
			if (NavigateControls.Count <= currIndx)
				throw new NavigationException("Navigation Index out of range.");
			m_NavigationPath.Push(currIndx);
			this.LoadNavigateControl();
			e.ControlIndex = m_NavigationPath.Peek();
            e.IsFirst = currIndx == this.m_FirstControlIndex;
            e.IsLast = currIndx == this.m_arlNavigateControls.Count - 1;
            this.CurrentNavigControl.InitControl(e);
			this.CurrentNavigControl.IsControlPostBack = false;
            this.ControlIndex = currIndx;
            // The new control was already loaded and started before the cancel flag is read, so
            // its InitControl always runs.
            if (e.CancelNavigation)
			{
				// With only one entry there is nothing to pop and the stack stays as it is.
				if (m_NavigationPath.Count > 1)
				{
					this.PopCurrentControlState();
					m_NavigationPath.Pop();
					this.ControlIndex = this.m_NavigationPath.Peek();
				}
				this.Controls.Remove(m_CurrentControl);
				m_CurrentControl = curr;
				this.Controls.Add(m_CurrentControl);
			}
		}

		/// <summary>
		/// Zdarzenie przechwytujące wywołanie metody MovePrev (jako zdarzenie) obiektu <see cref="m_CurrentControl"/>.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Parametry zdarzenia.</param>
		protected void CurrentControl_OnMovePrev(object sender, EventArgNavigation e)
		{
			if (this.MovePrev != null)
			{
				int nCurrIndx = this.m_NavigationPath.Peek();
				int index = this.MovePrev(nCurrIndx, ref e);
				// -1 from the handler means the default step back by one level.
				if (index != -1)
				{
					// The jump back only unwinds the stack when the index is already on the path;
					// otherwise only ControlIndex changes.
					if (this.m_NavigationPath.Contains(index))
					{
						this.NavigationBar_MoveToControl(index);
					}

					this.ControlIndex = index;
					if (this.m_InitCtrlAfterMovePrev && e != null)
						this.CurrentNavigControl.InitControl(e);
				}
				else
				{
					this.RedularWay(e);
				}
			}
			else
			{
				this.RedularWay(e);
			}
		}

		/// <summary>
		/// Steps one level back and restores the saved state of the control found there; at the
		/// root it throws.
		/// </summary>
		private void RedularWay(EventArgNavigation a_e)
		{
			if (m_NavigationPath.Count > 1)
			{
				this.Controls.Remove(m_CurrentControl);
				m_NavigationPath.Pop();
				this.ControlIndex = this.m_NavigationPath.Peek();
				this.LoadNavigateControl();
				// Runs after the pop, so the state key uses the lower depth that belongs to the
				// restored control.
				ControlState state = this.PopCurrentControlState();
				this.CurrentNavigControl.LoadControlState(state);
				if (a_e != null)
					this.CurrentNavigControl.InitControl(a_e);
			}
			else
				throw new NavigationException("Navigation Index out of range.");
		}

		/// <summary>
		/// Metoda przechwytująca przejście pomiędzy kontrolkami potomnymi controlu <see cref="NavigationBar"/>.
		/// </summary>
		/// <param name="a_nControlIndex">Index kontrolki w kolekcji pomiędzy którymi nastąpiło przejście.</param>
		private void NavigationBar_MoveToControl(int a_nControlIndex)
		{
			// Only backward moves do anything; an equal or higher index is ignored.
			var nCurrentControlIndex = m_NavigationPath.Peek();
			if (a_nControlIndex < nCurrentControlIndex)
			{
				Controls.Remove(this.m_CurrentControl);
				ControlState state = null;
				// Each pop also clears that level's saved state; only the state of the last level
				// popped is given to the control.
				while (a_nControlIndex != m_NavigationPath.Peek())
				{
					m_NavigationPath.Pop();
					state = PopCurrentControlState();
				}
				LoadNavigateControl();
				this.CurrentNavigControl.LoadControlState(state);
			}
		}
		#endregion

		#region Navigation

		/// <summary>
		/// Metoda ładuje controlkę do nawigacji.
		/// </summary>
		private void LoadNavigateControl()
		{
			// With an empty path the first list entry is loaded.
			var id = m_NavigationPath.Count == 0 ? 0 : m_NavigationPath.Peek();
			var nc = (NavigateControl)this.NavigateControls[id];
			Control control = null;
			switch (nc.ControlType)
			{
				case ControlType.User:
					string path = nc.Path;
                    // Jeśli ścieżka nie jest względna od głównego katalogu aplikacji, to łączymy ją z katalogiem aplikacji.
				    if (!path.StartsWith("~", StringComparison.Ordinal))
				    {
                        path = System.IO.Path.Combine(Page.Request.ApplicationPath, nc.Path);
				    }
					control = Page.LoadControl(path);
					this.OnLoadControl(control);
					break;

				case ControlType.Custom:
					TypeDescr descr;
					// A cache miss scans the assembly; GetOrAdd keeps one entry if two requests
					// race.
					Types.TryGetValue(nc.ControlTypeID, out descr);
					if (descr == null)
					{
						Type t = null;
						foreach (Type t1 in Assembly.Load(nc.Assembly).GetTypes())
						{
							if (t1.FullName == nc.TypeName)
							{
								t = t1;
								break;
							}
						}
						if (t == null)
							throw new NavigationException("Cant find ControlType.");
						descr = Types.GetOrAdd(nc.ControlTypeID, new TypeDescr(t));
					}
					// Custom controls need a public parameterless constructor.
					control = (Control)descr.Constructor.Invoke(null);
					this.OnLoadControl(control);
					// The page is set before EnsureChildControls so the child controls can reach
					// it.
					control.Page = this.Page;
					descr.EnsureChildControls.Invoke(control, null);
					break;
			}
			if (control == null)
				throw new NavigationException("Control not loaded.");
			UCBaseControl curControl = control as UCBaseControl;
			if (curControl != null)
				this.m_CurrentControl = curControl;
			else
				throw new NavigationException("Control must implement ICBaseControl.");
			// The ID comes from the list index, for example "C2", so it stays the same across
			// postbacks.
			m_CurrentControl.ID = "C" + id;
			this.CurrentNavigControl.QueryParams = nc.QueryParams;
			this.Controls.Add(m_CurrentControl);
			// Handlers go on every control that is loaded, because each request creates a new
			// instance.
			this.CurrentNavigControl.OnMoveNext += CurrentControl_OnMoveNext;
            this.CurrentNavigControl.OnSwitchCurrent += CurrentNavigControl_OnSwitchCurrent;
		}

		/// <summary>
		/// Metoda inicjalizuje drzewo nawigacji.
		/// </summary>
		private void InitNavigationPath()
		{
			if (this.ViewState[this.GetNavigationPathLabel()] != null)
			{
				// For example "0;2;5" is pushed in order, leaving 5 on top.
				var arr = this.ViewState[this.GetNavigationPathLabel()].ToString().Split(';');
				foreach (string s in arr)
				{
					m_NavigationPath.Push(int.Parse(s));
				}
			}
		}

		/// <summary>
		/// Metoda zapisuje drzewo nawigacji.
		/// </summary>
		private void SaveNavigationPath()
		{
			var sb = new StringBuilder();
			int[] arr = m_NavigationPath.ToArray();
			// Written from bottom to top so that reading it back rebuilds the same stack.
			for (int i = arr.Length - 1; i >= 0; i--)
			{
				sb.AppendFormat("{0};", arr[i]);
			}
			// An empty stack is written as "0", so the first control is used after a postback.
			if (sb.Length > 1)
				sb.Remove(sb.Length - 1, 1);
			else
				sb.Append("0");
			this.ViewState[this.GetNavigationPathLabel()] = sb.ToString();
		}

		/// <summary>
		/// Metoda zdejmuje ze stosu ostatni stan kontrolki.
		/// </summary>
		/// <returns>Obiekt <see cref="ControlState"/>, zawierający odczytany stan kontrolki.</returns>
		protected virtual ControlState PopCurrentControlState()
		{
			var controlState = new ControlState();
			var key = GetControlStateLabel();
			object o = this.ViewState[key];
			if (o != null)
			{
				controlState = new ControlState((Hashtable)o);
				// The entry is removed once read, so a state is restored only once.
				this.ViewState[key] = null;
			}
			return controlState;
		}

		/// <summary>
		/// Metoda odkłada na stos aktualny stan kontrolki.
		/// </summary>
		/// <param name="a_State">Obiekt <see cref="ControlState"/>, zawierający aktualny stan kontrolki.</param>
		protected void PushCurrentControlState(ControlState a_State)
		{
			this.ViewState[GetControlStateLabel()] = a_State.State;
		}

		/// <summary>
		/// Metoda buduje unikalny identyfikator dla kontrolki widoku stanu obiektu ControlState.
		/// </summary>
		/// <returns>Identyfikator.</returns>
		protected string GetControlStateLabel()
		{
			return GetControlStateLabel(m_NavigationPath.Peek());
		}
		
		/// <summary>
		/// Metoda buduje unikalny identyfikator dla kontrolki widoku stanu obiektu ControlState.
		/// </summary>
		/// <param name="a_nControlID">Index kontrolki w kolekcji <see cref="NavigateControls"/>.</param>
		/// <returns>Identyfikator.</returns>
		protected virtual string GetControlStateLabel(int a_nControlID)
		{
			// The key holds both the index and the stack depth, for example "nav_CS_3_2", so one
			// control shown at two depths keeps two states.
			return string.Format("{0}_CS_{1}_{2}", this.UniqueID, a_nControlID, this.m_NavigationPath.Count);
		}

		private string GetNavigationPathLabel()
		{
			return string.Format("{0}_NP", this.UniqueID);
		}
		#endregion

		#region Events

		private void OnLoadControl(Control a_Control)
		{
			if (LoadControl != null)
			{
				ControlEventArgs e = new ControlEventArgs(a_Control);
				LoadControl(this, e);
			}
		}

		/// <summary>
		/// Zdarzenie występujące w momencie wczytywania controlki wywołane przez kontroler.
		/// </summary>
		/// <remarks>
		/// Zdarzenie występuje w czasie "normalnego" biegu strony (akcja nie wywoałna przez kontroler)
		/// oraz w momencie wywołania funkcji EnsureNavigateControlLoaded. Funkcja ta pozwala wywołać
		/// zdarzenie w momencie kiedy strona "normalnie" już to zrobiła.
		/// </remarks>
		/// <example>
		/// Poniższy przykład obrazuje możliwość wywołania funkcji EnsureNavigateControlLoaded
		/// w celu dodania kontrolek do kontrolki w momencie ich inicjalizacji za pośrednictwem kontrolera.
		/// <code>
		/// Public Sub OnLoadControl(sender As Object, e As ControlEventArgs) Handles ControlNavigator.LoadControl
		/// 	' Tutaj wszystkie controlki
		/// 	Me.ControlNavigator.EnsureNavigateControlLoaded
		/// 	' Tutaj wszystkie controlki dla typu Custom
		/// End Sub
		/// </code>
		/// </example>
		public event System.EventHandler<ControlEventArgs> LoadControl;

		#endregion

		#region Implementation of ICNavigator
		public System.Collections.IEnumerator NavigatePathEnumerator => m_NavigationPath.GetEnumerator();

	    /// <summary>
		/// Metoda wywołuje zdarzenie <see cref="LoadControl"/> dla wszystkich użytych typów klas<br></br>
		/// (nie dotyczy kontrolek użytkownika). Obsoletes Method
		/// </summary>
		/// <remarks>
		/// Metoda wywołuje zdarzenie <see cref="LoadControl"/> dla wszystkich użytych typów klas
		/// (nie dotyczy kontrolek użytkownika). Wywołanie tej metody powinno nastąpić w momencie wywołania
		/// zdarzenia <see cref="LoadControl"/>.
		/// </remarks>
		/// <example>
		/// Poniższy przykład obrazuje możliwość wywołania funkcji EnsureNavigateControlLoaded
		/// w celu dodania kontrolek do kontrolki w momencie ich inicjalizacji za pośrednictwem kontrolera.
		/// <code>
		/// Public Sub OnLoadControl(sender As Object, e As ControlEventArgs) Handles ControlNavigator.LoadControl
		/// 	' Tutaj wszystkie controlki
		/// 	Me.ControlNavigator.EnsureNavigateControlLoaded
		/// 	' Tutaj wszystkie controlki dla typu Custom
		/// End Sub
		/// </code>
		/// </example>
		public void EnsureNavigateControlLoaded()
		{
			this.EnsureChildControls();
		}

		public string PageID => null;

		#endregion
	}
}
