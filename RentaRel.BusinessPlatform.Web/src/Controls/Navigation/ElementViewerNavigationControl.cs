/*
 * Base for navigation controls that show one element through a viewer control T, driven by
 * navigation arguments TR held in DisplayInfo. On Init, a connector from ObjectBuilder links the
 * view, this control and DisplayInfo. DisplayInfo and a snapshot of the view's state are saved
 * into control state, and DisplayInfo also into view state, so a postback restores both before
 * Load. The element is displayed in Load when DisplayInfo is known then, otherwise in PreRender.
 */
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.PageNavigation;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Controls.Diagnostic;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Web.Controls.Navigation {
    /// <summary>
    /// Klasa udostepnajaca kontrolke ASP do wyswietlania elementów
    /// </summary>
    /// <typeparam name = "T">Rodzaj kontrolki wyswietlajacej element</typeparam>
    public abstract class ElementViewerNavigationControl<T, TR> : VbpBaseControl, IBaseNavigationControl<TR, T>
       where T : System.Web.UI.Control, IElementViewer
       where TR : EventArgNavigation, new() {
        #region Constants
        /// <summary>
        /// Key under which DisplayInfo is serialized in both view state and control state.
        /// </summary>
        private const string DisplayInfoKey = "DI";
        #endregion

        #region Fields
        private IElementViewerConnector<T, TR> m_connector;
        private bool m_elementDisplayed = false;
        private IVBPNavigationPage m_navigationPage;
        #endregion

        #region IElementViewer Members

        /// <summary>
        /// Globalny identyfikator wywietlanego elementu
        /// </summary>
        public abstract override System.Guid NavigationElementId { get; }

        /// <summary>
        /// Wywietlany element
        /// </summary>
        public abstract T View { get; }

        #endregion

        #region IBaseNavigationControl Members

        /// <summary>
        /// Metoda zwracajca aktualny adres URL do aktualnie wywietlanego elementu
        /// </summary>
        public override string NavigatorCurrentUrl => NavigationManager.GenerateElementLink<TR>(DisplayInfo);
        /// <summary>
        /// Tytuł bierzącej kontrolki
        /// </summary>
        public override string Title {
            get {
                // Falls back to the base title while there is no view.
                return (View == null) ? base.Title : View.Title;
            }
            set { base.Title = value; }
        }
        #endregion

        /// <summary>
        /// Informacje o wywoaniu kontrolki elementu
        /// </summary>
        public EventArgNavigation DispInfo { get => DisplayInfo; }
        /// <summary>
        /// Informacje o wywoaniu kontrolki elementu
        /// </summary>
        public TR DisplayInfo { get; set; }

        public IVBPNavigationPage NavigationPage {
            // Cached after the first read; null when the page does not implement
            // IVBPNavigationPage.
            get { return m_navigationPage ?? (m_navigationPage = this.Page as IVBPNavigationPage); }
        }

        protected override void OnInit(System.EventArgs a_e) {
            base.OnInit(a_e);
            m_connector = ObjectBuilder.GetInstance<IElementViewerConnector<T, TR>>();
            // Runs before control and view state are loaded, so on a postback DisplayInfo here
            // holds only what was assigned before Init.
            m_connector.ConnectElement(View, this, DisplayInfo);
        }

        protected override void OnLoad(System.EventArgs a_e) {
            base.OnLoad(a_e);
            if (DisplayInfo != null) {
                View.DisplayElement(DisplayInfo);
                // The flag keeps PreRender from displaying the element a second time.
                m_elementDisplayed = true;
            }
        }

        public override void LoadControlState(ControlState a_state) {
            base.LoadControlState(a_state);
            DisplayInfo = EventArgNavigationAbstract.Deserialize<TR>(a_state, DisplayInfoKey);
            // Pairs with SaveControlState, which stores View.SnapshotState under ElementState.
            View.AdjustState((IElementState)a_state.GetStateItem("ElementState"));
        }

        protected override object SaveViewState() {
            // DisplayInfo must be set by this point, since Serialize is called on it directly.
            DisplayInfo.Serialize(this.ViewState, DisplayInfoKey);
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState) {
            base.LoadViewState(savedState);
            DisplayInfo = EventArgNavigationAbstract.Deserialize<TR>(this.ViewState, DisplayInfoKey);
        }

        public override void SaveControlState(ControlState a_state) {
            base.SaveControlState(a_state);
            DisplayInfo.Serialize(a_state, DisplayInfoKey);
            a_state.AddStateItem("ElementState", View.SnapshotState());
        }

        protected override void OnPreRender(System.EventArgs a_e) {
            if (!m_elementDisplayed) {
                // Covers DisplayInfo assigned after Load, for example during postback event
                // handling.
                View.DisplayElement(DisplayInfo);
            }
            if (DiagnosticControl.IsDiagnosticMode()) {
                VbpBasePage.FindControl<DiagnosticControl>(this.Page).SetData(DisplayInfo, View);
            }

            // Requesting a postback reference makes the page emit its postback script, so the
            // client can post back to this control.
            this.Page.ClientScript.GetPostBackEventReference(this, string.Empty);

            base.OnPreRender(a_e);
        }
    }
}
