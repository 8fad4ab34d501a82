/*
 * Base class for the system pages. A concrete page derives from Handler<T>, where T is an empty
 * subclass of that page. The constructor sets the master page and virtual path. Once per closed
 * generic type, it also builds file dependencies, which FrameworkInitialize then attaches.
 * ProcessRequest binds view state to the session and sets the culture before the normal lifecycle
 * runs through OnProcessRequest. OnPreInit turns on view-state protection, runs the Customize
 * hooks on the master's head, body and form, and puts the list from CreateControls in place of the
 * target's children.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Profile;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Controls.Pages;
using RentaRel.Framework.Mvc.Localization;
using RentaRel.Framework.Mvc.Security;
using RentaRel.BusinessPlatform.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
	/// <summary>
	/// Obiekt abstrakcyjny dla stron atomowych.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[CompilerGlobalScope]
	public abstract class Handler<T> : VbpBasePage, IRequiresSessionState where T:Handler<T>
    {
        /// <summary>
        /// Static fields of a generic class exist separately for each T, so these are shared only
        /// by instances of one closed Handler&lt;T&gt; type. The value is built in the constructor
        /// and read in FrameworkInitialize.
        /// </summary>
        private static object Sm_fileDependencies;
        private static bool Sm_initialized;

		#region Public Properties

        /// <summary>
		/// Zwraca względną adresację strony.
		/// </summary>
		public abstract string RelativeVirtualPath { get; }	

        /// <summary>
        /// strona atomowa jest rozszerzeniem webforms dla nieswoich deweloperów
        /// Niech w czasie implementacji nie zaśmiecaja kodu htmlem tworzonym w kontrolkaxh wewnątrtz Page Lifecycle
        /// </summary>
        public virtual bool IfCreateHtmlTag { get { return true; } }

		#region Zdefiniowane "skróty"
		protected HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }
		/// <summary>
		/// The cast throws InvalidCastException if the configured profile is not a DefaultProfile.
		/// </summary>
		protected DefaultProfile Profile { get { return (DefaultProfile) Context.Profile; } }
		#endregion
		
		#region Właściwości publiczne
		/// <summary>
		/// Both VbpBasePage features are switched off for these system pages.
		/// </summary>
		public override bool LocalizationEnabled { get { return false; } }
		public override bool WebLoggerEnabled { get { return false; } }
		#endregion

        #endregion

        /// <summary>
        /// Konstruktor - ustawia publiczne właściwości strony.
        /// </summary>
        [DebuggerNonUserCode()]
        protected Handler()
        {
            #region Ustawienie Master
            // This is set in the constructor because ASP.NET accepts a master page change only up
            // to PreInit.
            MasterPageFile = "~/MasterPages/Site.Master";
            #endregion

            #region Ustawienie RelativeVirtualPath
            // This calls the abstract RelativeVirtualPath from the constructor. That works because
            // the shown overrides return constant strings and need no state from the derived
            // class.
            AppRelativeVirtualPath = RelativeVirtualPath;
            #endregion

            #region Ustawienie zależności od plików dynamicznych (w drzewach kontrolnych) czyli możliwość dziedziczenia schematu
            // Only the first instance constructed for a given T computes the dependencies; later
            // instances reuse the static value.
            if (!Sm_initialized)
            {
                var files = new string[] { RelativeVirtualPath };
                Sm_fileDependencies = GetWrappedFileDependencies(files);
                Sm_initialized = true;
            }

            #endregion
            // ScriptTimeout is measured in seconds, so this sets a very large execution limit for
            // the request.
            Server.ScriptTimeout = 30000000;
        }
        
        
        [DebuggerNonUserCode()]
        private void __BuildControlTree(T __ctrl)
        {
            InitializeCulture();
        }
        
        [DebuggerNonUserCode()]
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();

            // Attaches the dependencies that the constructor computed for this T.
            AddWrappedFileDependencies(Sm_fileDependencies);
            // Turns on request validation, so later reads of Form, QueryString or Cookies are
            // checked for dangerous input.
            Request.ValidateInput();
        }
        
        [DebuggerNonUserCode()]
        public override int GetTypeHashCode()
        {
            // Returns a fixed value, so every Handler<T> type reports the same type hash code.
            return 5381;
        }

		#region Metoda prostrująca żądanie strony
        
		[DebuggerNonUserCode()]
        public sealed override void ProcessRequest(HttpContext context)
        {
            // Ties view state to the current session. This needs a live Session, which
            // IRequiresSessionState makes ASP.NET provide.
            ViewStateUserKey = context.Session.SessionID;
            // The culture is set before the lifecycle starts, so resources resolve in the
            // request's culture.
            RentaRel.Framework.Mvc.Localization.LocalizationHelper.SetupCultureInfo(new HttpRequestWrapper(context.Request));
			// ProcessRequest is sealed, so subclasses hook in through OnProcessRequest instead.
			OnProcessRequest(context);
        }
		#endregion

		#region Metoda wirtualna przetwarzająca żądanie strony (można ją przedefiniować w klasie dziedziczącej)
		/// <summary>
		/// An override that leaves out this base call skips the whole page lifecycle.
		/// </summary>
		protected virtual void OnProcessRequest(HttpContext context) { base.ProcessRequest(context); }
		#endregion

        #region Overridables (i te używane w autogenerowanym pliku)
        protected virtual void CustomizeHead(HtmlHead ctlHead) { }

        protected virtual void CustomizeBody(HtmlGenericControl ctlBody) { }

        protected virtual void CustomizeForm(HtmlForm ctlForm) { }

        protected virtual void CustomizeDocType(Literal docType) { }

        /// <summary>
        /// Returning null leaves the target's existing controls untouched, while an empty list
        /// clears them.
        /// </summary>
        protected virtual List<Control> CreateControls() { return null; }

        #endregion

        protected override void OnPreInit(System.EventArgs e)
        {
            // Both view-state settings are applied before base.OnPreInit runs.
            this.EnableViewStateMac = true;
            this.ViewStateEncryptionMode = ViewStateEncryptionMode.Always;

            base.OnPreInit(e);

            // When IfCreateHtmlTag is false, as in JsonServicesProxy, controls go straight into
            // the Page. Otherwise they go into the master's form.
            var target = !IfCreateHtmlTag ? (Control)Page : MasterForm;
            var controls = CreateControls();

            // The Customize hooks run only when the master's HTML is used, so pages that return
            // false never touch MasterHead, MasterBody or MasterForm.
            if (IfCreateHtmlTag)
            {
                CustomizeHead(MasterHead);
                CustomizeBody(MasterBody);
                CustomizeForm(MasterForm);
            }
            if(controls != null)
            {
                // Existing children are removed first, then the new controls are added in list
                // order.
                target.Controls.Clear();
                controls.ForEach(target.Controls.Add);
            }
        }
    }
}
