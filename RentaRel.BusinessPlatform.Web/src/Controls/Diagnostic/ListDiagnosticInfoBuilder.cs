/*
 * Builds the diagnostic table for list navigation, starting from base.GetInfo to clear the version
 * cache. It then adds the header, a title joined as Lista, "-" and the version name, with
 * open-in-version-server rows, followed by the URL. Hidden rows follow for list id, display mode,
 * parent id and action filter, and version-server details for the list's version come last.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Environment.Diagnostics;
using RentaRel.Framework.Environment.Diagnostics.Impl;
using RentaRel.VersionServer;


namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    // ReSharper disable InconsistentNaming   

    public class ListDiagnosticInfoBuilder : DiagnosticInfoBuilder<ListNavigationData>
    {
        #region Metody publiczne
        public override DiagnosticInfoElement GetInfo(ListNavigationData a_eventArgNavigation, Control a_control)
        {

            // This is called only to empty the version cache left from any earlier build.
            base.GetInfo(a_eventArgNavigation, a_control);

            DiagnosticInfoElement diagnostic = AddHeaderRow(new DiagnosticInfoElement());
            // This reads ListId.Id. A null ListId throws here, and DiagnosticControl then logs the
            // error and shows the exception table.
            AddTitleRow(string.Join("-", Lang.Web.Lista, GetName(a_eventArgNavigation.ListId.Id)), a_eventArgNavigation.ListId.Id, true, diagnostic);
            AddUrlRow(diagnostic);
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.Identyfikator, a_eventArgNavigation.ListId.Id, false));
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.TrybWyswietlania, a_eventArgNavigation.ListMode, false));
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.IdElementuNadrzednego, a_eventArgNavigation.ParentId, false));
            diagnostic.Add(new DiagnosticTableRow(Lang.Web.FiltrZAkcji, a_eventArgNavigation.ActionFilter, false));
            return FillControl(a_eventArgNavigation.ListId, diagnostic);
            #endregion
        }
    }
}
