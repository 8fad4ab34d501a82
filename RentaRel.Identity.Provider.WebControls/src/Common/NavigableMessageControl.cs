/*
 * Adds navigation hooks to a message control. State is loaded through an overridable hook only on
 * the first, non-postback init. Moving next or previous saves state and then raises the matching
 * event, and both happen only when a handler is subscribed. LoadState and SaveState do nothing
 * until overridden.
 */
using System;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.Common
{
	public class NavigableMessageControl : MessageControl, ICBaseControl
	{
		public NavigableMessageControl()
		{
			Title = string.Empty;
		}
		#region ICBaseControl Members

		public virtual void InitControl(QueryArgNavigation a_NavigationArg)
		{
			if (!Page.IsPostBack)
			{
				LoadState();
			}
		}
		protected virtual void LoadState()
		{
		}
		protected virtual void SaveState()
		{
		}

		public virtual event EventHandler<QueryArgNavigation> OnMoveNext;
		public virtual event EventHandler<QueryArgNavigation> OnMovePrev;

		public virtual void MoveNext(QueryArgNavigation e)
		{
			if (OnMoveNext != null)
			{
				SaveState();
				OnMoveNext(this, e);
			}
		}

		public virtual void MovePrev(QueryArgNavigation e = null)
		{
			if (OnMovePrev != null)
			{
				SaveState();
				OnMovePrev(this, e);
			}
		}
		public string Title { get; set; }
		public string QueryParams { get; set; }
		#endregion
	}
}
