/*
 * Base for builders that turn a navigation argument into a diagnostic table. A subclass overrides
 * GetInfo and calls the base first, which clears the per-instance version cache. It then assembles
 * rows with the protected helpers: a header with close and toggle buttons, title and
 * open-in-version-server rows, the request URL, and version-server details looked up through a
 * Guid-keyed cache. GetExceptionInfo gives the fallback table used when building fails. The
 * visibility flag passed to rows is their isExpanded value: rows with false render hidden with the
 * expandable class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using RentaRel.BusinessPlatform.Common.Navigation;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Mvc.Security;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    // ReSharper disable InconsistentNaming
    public abstract class DiagnosticInfoBuilder<T>: IDiagnosticInfoBuilder<T> where T: EventArgNavigation
    {
        #region Metody publiczne

        /// <summary>
        /// The base result is null; overrides call it only to clear the cache before building rows.
        /// </summary>
        public virtual DiagnosticInfoElement GetInfo(T a_eventArgNavigation, System.Web.UI.Control a_control)
        {
            Reset();

            return null;
        }

        /// <summary>
        /// The default condition accepts every argument; an override can suppress the panel by
        /// returning false.
        /// </summary>
        public virtual bool DisplayDiagnosticInfoCondition(T a_eventArgNavigation)
        {
            return true;
        }

        public DiagnosticInfoElement GetExceptionInfo(Exception a_exception)
        {
            // The fallback table holds the header row, a shown localized heading and the exception
            // message as a hidden row.
            DiagnosticInfoElement diagnostic = AddHeaderRow(new DiagnosticInfoElement());
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.OknoDiagnostycznieNieMozeZostacWyswietlone, true));
            diagnostic.Add(new DiagnosticTableRow(a_exception.Message, false));
            return diagnostic;
        }
        #endregion
        #region Metody chronione
        
        protected void Reset()
        {
            m_VersionInfos.Clear();
        }

        /// <summary>
        /// Versions that are found are cached per Guid. Guid.Empty, or an id for which the server
        /// returns null, yields null and is not cached, so it is queried again on the next call. On
        /// a first lookup the server is asked twice: once to test and once to store.
        /// </summary>
        protected VersionInfo GetVersionInfo(Guid a_versionId)
        {
            if (!m_VersionInfos.ContainsKey(a_versionId))
            {
                IVersionServerBrowser versionServerBrowser = ObjectBuilder.GetInstance<IVersionServerBrowser>();

                if (a_versionId != Guid.Empty && versionServerBrowser.GetVersion(a_versionId) != null)
                {
                    m_VersionInfos.Add(a_versionId, versionServerBrowser.GetVersion(a_versionId));
                }
                else
                {
                    return null;
                }
            }

            return m_VersionInfos[a_versionId];
        }

        protected DiagnosticInfoElement AddHeaderRow(DiagnosticInfoElement a_diagnostic)
        {
            // With no colon added, the empty key stays empty instead of rendering as ":".
            var row = new DiagnosticTableRow(true) { IsAddColon = false };
           
            row.AddButton("  x ", "Diagnostic.CloseWindow()", "");
            // The toggle button has no text and relies on ShowHideButtonClass for its look.
            row.AddButton(string.Empty, "Diagnostic.ToggleWindow()", ShowHideButtonClass);

            a_diagnostic.Add(row);
            return a_diagnostic;
        }

        protected DiagnosticInfoElement FillControl(VersionId a_versionId, DiagnosticInfoElement a_infoElement)
        {
            // Version details come first and then references, both appended to the same table; the
            // return value of FillVersionServerInfo is ignored here.
            FillVersionServerInfo(a_versionId, a_infoElement);
            FillVersionServerReferences(a_versionId, a_infoElement);
            return a_infoElement;
        }

        protected static void AddTitleRow(string a_key, Guid a_versionId, bool a_visible, DiagnosticInfoElement a_infoElement)
        {
            // AddOpenElement returns the button row after adding it, and its class is replaced
            // here. The change still shows, because the class is rendered later.
            AddOpenElement(a_key, a_versionId, a_visible, a_infoElement, false).CssClass = TitleRow;
        }

        protected static void AddUrlRow(DiagnosticInfoElement a_element)
        {
            var url = HttpContext.Current.Request.Url.ToString();
            var urlSplits = url.Split('?');
            // When the query string is encrypted, the URL shown is rebuilt from the part before
            // "?" and the decrypted query. For example, "/page?<cipher>" becomes "/page?" followed
            // by the decrypted query.
            if (UrlEncryptor.IsEncrypted(urlSplits))
            {
                url = string.Join("?", urlSplits.First(), UrlEncryptor.DecryptQueryString(url));
            }
            // The href is attribute-encoded and the text HTML-encoded by hand. The row is
            // therefore created with encode false so the anchor markup stays intact, and it starts
            // hidden.
            a_element.Add(new DiagnosticTableRow("Url", $"<a href=\"{HttpUtility.HtmlAttributeEncode(url)}\">{HttpUtility.HtmlEncode(url)}</a>", false, false));
        }

        protected static DiagnosticTableRow AddOpenElement(string a_key, Guid a_versionId, bool a_visible, DiagnosticInfoElement a_infoElement, bool a_childRow)
        {
            var openVersionInfoRow = new DiagnosticTableRow(a_key, a_visible) { IsAddColon = false };
            if (a_childRow)
            {
                openVersionInfoRow.CssClass = ChildRow;
            }

            // Each version gets two rows. One is a button row marked in-ie that calls
            // Diagnostic.OpenVersion with the id. The other is marked not-in-ie and carries
            // OpenVersionTag plus the id as copyable text; child rows also get child-row.
            openVersionInfoRow.AddButton(Lang.Web.OtworzWVbs, "Diagnostic.OpenVersion('" + a_versionId + "');", InIe);
            a_infoElement.Add(openVersionInfoRow);
            var openVersionStringInfoRow = new DiagnosticTableRow(Lang.Web.AbyOtworzycWVbsSkopiuj, OpenVersionTag + a_versionId, a_visible, true) { CssClass = a_childRow ? string.Join(" ", new[] { NotInIe, ChildRow }) : NotInIe, IsAddColon = false };
            a_infoElement.Add(openVersionStringInfoRow);
            return openVersionInfoRow;
        }

        protected DiagnosticInfoElement FillVersionServerReferences(VersionId a_versionId, DiagnosticInfoElement a_infoElement)
        {
            return a_infoElement;
        }

        protected string GetName(Guid a_versionId)
        {
            VersionInfo versionInfo = GetVersionInfo(a_versionId);
            // A missing version shows a localized placeholder instead of a name.
            return versionInfo != null ? versionInfo.Name : Lang.Web.NieMoznaPobracNazwyWersji;
        }

        protected void AddVersionServerProblemRow(DiagnosticInfoElement a_infoElement, Guid a_versionId, bool a_visible)
        {
            a_infoElement.Add(new DiagnosticTableRow(string.Format(Lang.Web.Wersja0NieIstniejeWSerwerzeWersji, a_versionId), a_visible));
        }

        protected DiagnosticInfoElement FillVersionServerInfo(VersionId a_versionId, DiagnosticInfoElement a_infoElement)
        {
            // No rows are added, and null is returned, when the id is null, equals VersionId.Empty
            // or holds an empty Guid.
            if (a_versionId == null || a_versionId == VersionId.Empty || a_versionId.Id == Guid.Empty)
            {
                return null;
            }

            VersionInfo versionInfo = GetVersionInfo(a_versionId.Id);
            if (versionInfo != null)
            {
                // This adds a reference-row heading followed by hidden child rows; Description and
                // Version are added without a colon.
                a_infoElement.Add(new DiagnosticTableRow(Lang.Web.DaneSerweraWersji, false) { CssClass = ReferenceRow });
                a_infoElement.Add(CreateChildRow(Lang.Web.AktualnyNumerWersji, versionInfo.Id));
                a_infoElement.Add(CreateChildRow(Lang.Web.TypPliku, versionInfo.Type));
                a_infoElement.Add(new DiagnosticTableRow(Lang.Web.Opis, versionInfo.Description, false, true) { CssClass = ChildRow, IsAddColon = false });
                a_infoElement.Add(CreateChildRow(Lang.Web.DataUtworzenia, versionInfo.CreationDate));
                a_infoElement.Add(CreateChildRow(Lang.Web.Utworzyl, versionInfo.CreatorId));
                a_infoElement.Add(CreateChildRow(Lang.Web.DataModyfikacji, versionInfo.ModificationDate));
                a_infoElement.Add(CreateChildRow(Lang.Web.Zmodyfikowal, versionInfo.ModifierId));
                a_infoElement.Add(new DiagnosticTableRow(Lang.Web.Wersja, versionInfo.Id, false, true) { CssClass = ChildRow, IsAddColon = false });
                a_infoElement.Add(CreateChildRow(Lang.Web.Sciezka, versionInfo.Path));
                a_infoElement.Add(CreateChildRow(Lang.Web.NazwaPliku, versionInfo.Name));
                a_infoElement.Add(CreateChildRow(Lang.Web.Katalog, versionInfo.Catalog));
            }
            else
            {
                // An unknown version produces a single hidden row that names its Guid.
                AddVersionServerProblemRow(a_infoElement, a_versionId.Id, false);
            }

            return a_infoElement;
        }

        private DiagnosticTableRow CreateChildRow(string a_key, object a_value)
        {
            // Child rows start hidden, are HTML-encoded and are tagged child-row.
            return new DiagnosticTableRow(a_key, a_value, false, true) { CssClass = ChildRow };
        }

        private IList<String> m_NotDisplayedFileTypes = new List<string>()
            {
                "Rights",
                "Applications",
                "EnvironmentVariable",
                "ModuleRights",
                "LocalizedEntries",
                "HelpConfiguration",
                "Comments"
            };
        /// <summary>
        /// This cache is filled by GetVersionInfo and emptied by Reset.
        /// </summary>
        private readonly IDictionary<Guid, VersionInfo> m_VersionInfos = new Dictionary<Guid, VersionInfo>();

        /// <summary>
        /// These are the class names and the open-version text prefix written into rows.
        /// </summary>
        public const string NotInIe = "not-in-ie";
        public const string InIe = "in-ie";
        public const string ReferenceRow = "reference-row";
        public const string ShowHideButtonClass = "showHideButton";
        public const string OpenVersionTag = "vbp-open-version:";
        public const string TitleRow = "title-row";
        public const string ChildRow = "child-row";
        #endregion
    }
}
