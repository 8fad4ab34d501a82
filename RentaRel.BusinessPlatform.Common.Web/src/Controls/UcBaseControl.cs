/*
 * Base user control for navigation steps. MoveNext, MovePrev and SwitchCurrent raise the matching
 * events to any subscribers and do nothing when none are attached. The INavigator hooks are empty
 * virtuals for derived controls to fill.
 */
using System;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.PageNavigation;
using RentaRel.BusinessPlatform.Common.Web.Breadcrumbs;
using RentaRel.Framework.Mvc.Breadcrumbs;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class UCBaseControl : BaseUserControl, ICBaseControl
    {
        /// <summary>
        /// LockEdition reads and writes this field directly, so derived classes may set either one.
        /// </summary>
        protected bool _lockEdition;

        public bool LockEdition
        {
            get
            {
                return _lockEdition;
            }
            set
            {
                _lockEdition = value;
            }
        }

        /// <summary>
        /// Guid.Empty unless a derived control overrides it.
        /// </summary>
        public virtual Guid NavigationElementId
        {
            get { return Guid.Empty; }
        }

        #region events

        public event NavigationEventHandler OnSwitchCurrent;

        public event NavigationEventHandler OnMoveNext;

        public event NavigationEventHandler OnMovePrev;

        #endregion

        #region IEvnetController members

        public bool IsControlPostBack { get; set; }

        /// <summary>
        /// The parameterless moves raise their events with null arguments.
        /// </summary>
        public void MoveNext()
        {
            if (OnMoveNext != null)
                OnMoveNext(this, null);
        }

        public void MovePrev()
        {
            if (OnMovePrev != null)
                OnMovePrev(this, null);
        }

        public void SwitchCurrent(EventArgNavigation e)
        {
            if (OnSwitchCurrent != null)
                OnSwitchCurrent(this, e);
        }

        /// <summary>
        /// Only this overload clears the IntermediateLinkButton breadcrumb flag, and it does so
        /// even when nobody handles OnMoveNext.
        /// </summary>
        public void MoveNext(EventArgNavigation e)
        {
            this.Page.Breadcrumbs().RemoveFlags(BreadcrumbFlag.IntermediateLinkButton);
            if (OnMoveNext != null)
                OnMoveNext(this, e);
        }

        public void MovePrev(EventArgNavigation e)
        {
            if (OnMovePrev != null)
                OnMovePrev(this, e);
        }

        #endregion IEvnetController members

        #region INavigator members

        public virtual void InitControl(EventArgNavigation a_NavigationArg) { }

        public virtual void LoadControlState(ControlState a_State) { }

        public virtual void SaveControlState(ControlState a_State) { }

        /// <summary>
        /// Get-only with nothing assigning it, so it returns null unless overridden.
        /// </summary>
        public virtual string NavigatorCurrentUrl { get; }

        #endregion INavigator members

        public string QueryParams { get; set; } = string.Empty;

        public virtual string Title { get; set; } = string.Empty;
    }
}
