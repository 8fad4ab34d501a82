/*
 * User control for the designer step of query-based navigation: InitControl takes the object type
 * from the navigation params, and the Back button raises OnMovePrev so the host can step back.
 * Forward navigation does nothing.
 */
using System;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using QueryNavigator = RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace Attribute.Web.Controls
{
	/// <summary>
	/// UI for task: Attribut Configuration - Designer
	/// </summary>
	public class Designer : System.Web.UI.UserControl, QueryNavigator.ICBaseControl
	{
		protected string _objectType;
		protected IAttributeControl _attributeControl;
		protected Button back;

		protected void Page_Load(object sender, EventArgs e)
		{
			back.Text = UserIntegrationWeb.Back;
		}

		#region ICBaseControl Members

		public void InitControl(QueryArgNavigation a_NavigationArg)
		{
			_objectType = a_NavigationArg.Params["ObjectType"];
		}

		public void MoveNext(QueryArgNavigation e)
		{
		}

		public void MovePrev(QueryArgNavigation e)
		{
			// Raised only when a handler is attached; otherwise the call has no effect.
			if(OnMovePrev != null) OnMovePrev(this, e);
		}

		/// <summary>
		/// Explicit implementation with empty accessors, so handlers added through the interface
		/// are dropped and OnMoveNext is never raised.
		/// </summary>
		event EventHandler<QueryArgNavigation> QueryNavigator.ICBaseControl.OnMoveNext
		{
			add { }
			remove { }
		}

		// event for MOVE_PREV
		public event EventHandler<QueryArgNavigation> OnMovePrev;
		#endregion

		public string Title { get; set; }

		protected void back_Click(object a_sender, EventArgs a_e)
		{
			// Handlers of OnMovePrev receive a null QueryArgNavigation from this path.
			MovePrev(null);
		}

		public string QueryParams { get; set; }
	}
}
