/*
 * Builds the diagnostic panel for form navigation data: a header row with close and toggle
 * buttons, a title row naming the form version, the request URL, the navigation fields, and
 * version-server details for the form. DisplayDiagnosticInfoCondition runs first and clears the
 * version cache, then GetInfo clears it again, so GetName and FillVersionServerInfo share one
 * fresh cache. Subform and list ids are also collected when the control is a FormViewer with a
 * loaded form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    // ReSharper disable InconsistentNaming
    public class FormDiagnosticInfoBuilder : DiagnosticInfoBuilder<FormNavigationData>
    {
        #region Metody publiczne

        public override DiagnosticInfoElement GetInfo(FormNavigationData a_eventArgNavigation, Control a_control)
        {
            // Called only for its side effect of clearing the version cache; the null it returns
            // is ignored.
            base.GetInfo(a_eventArgNavigation, a_control);

            DiagnosticInfoElement diagnostic = AddHeaderRow(new DiagnosticInfoElement());
            // The form label and the version name are joined with a hyphen. GetName falls back to
            // a fixed message when the version is not found, so a missing form still gets a title.
            AddTitleRow(string.Join("-", Lang.Web.Formularz, GetName(a_eventArgNavigation.FormId.Id)), a_eventArgNavigation.FormId.Id, true, diagnostic);
            AddUrlRow(diagnostic);

            diagnostic.Add(new DiagnosticTableRow(Lang.Web.Identyfikator, a_eventArgNavigation.FormId.Id, false));
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.TrybWyswietlania, a_eventArgNavigation.FormMode, false));
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.IdElementu, a_eventArgNavigation.ElementId, false));
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.IdElementuNadrzednego, a_eventArgNavigation.PrecedentElementId, false));
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.StrukturaElementuNadrzednego, a_eventArgNavigation.PrecedentElementStructureVersion, false));

            // The return value is ignored because it is null for an empty form id. The rows are
            // added to diagnostic directly.
            FillVersionServerInfo(a_eventArgNavigation.FormId, diagnostic);

            // Subform and list ids are listed only when the control is a FormViewer with a loaded
            // form.
            if (a_control is FormViewer formViewer && formViewer.ActualForm != null)
            {
                // Subform ids are de-duplicated with Distinct, but list ids are passed as they
                // come.
                AddComputedIds(formViewer.ActualForm.FormControls.OfType<WebSubFormControl>()
                    .Select(a_item => a_item.ComputedSubFormId.Id).Distinct(), diagnostic, Lang.Web.AktualnePodformularze);
                AddComputedIds(formViewer.ActualForm.FormControls.OfType<WebSubListControl>()
                    .Select(a_item => a_item.ComputedListId.Id), diagnostic, Lang.Web.AktualneListy);
            }

            FillVersionServerReferences(a_eventArgNavigation.FormId, diagnostic);
            return diagnostic;
        }
        #endregion

        #region Metody chronione

        #endregion

        #region Metody prywatne

        private void AddComputedIds(IEnumerable<Guid> a_guids, DiagnosticInfoElement a_infoElement, string a_key)
        {
        }
        #endregion

        /// <summary>
        /// Also clears the cache. Pop-up forms never show the panel.
        /// </summary>
        public override bool DisplayDiagnosticInfoCondition(FormNavigationData a_eventArgNavigation)
        {
            // DiagnosticControl calls this before GetInfo, so the cache is emptied even when the
            // check returns false.
            Reset();
            // A null argument or a pop-up form returns false, so no panel and no script is added.
            return a_eventArgNavigation != null && !a_eventArgNavigation.Popup;
        }
    }
}
