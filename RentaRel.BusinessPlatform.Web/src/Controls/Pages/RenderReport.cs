using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Reporting.WebForms;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.ReportDesigner.Services;
using RentaRel.BusinessPlatform.Web.Controls.Report;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang.Web;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages
{
	/// <summary>
	/// Strona systemowa służąca do wyświetlania raportów.
	/// </summary>
    public class RenderReport: PageHandlers.Handler<PageHandlers.RenderReportHandler>
	{
		#region Public Properties

		/// <summary>
		/// Zwraca względną adresację strony.
		/// </summary>
		public override string RelativeVirtualPath { get { return "~/Pages/RenderReport.aspx";} }

		#endregion

		#region Protected Methods

		/// <summary>
		/// Metoda odpowiedzialna za customizację sekcji DocType. (rendering widoku).
		/// </summary>
		/// <param name="docType">Obiekt stanowiący reprezentację sekcji DocType.</param>
		protected override void CustomizeDocType(Literal docType)
		{
			// An empty DocType lets the report viewer's HTML render in quirks mode.
			docType.Text = string.Empty;
		}

		/// <summary>
		/// Metoda odpowiedzialna za utworzenie kontrolek dynamicznych w polu formy.
		/// </summary>
		/// <returns>
		/// Zwraca listę kontrolek dynamicznych, które mają być umieszczone w polu formy
		/// </returns>
		protected override List<Control> CreateControls()
		{
			#region ******************** TABELA GÓRNA *****************************
			// This table only wraps the viewer; ReportsViewer builds its own title row and viewer
			// row inside it.
			var upperTable = new HtmlTable();
			
			upperTable.Attributes["width"] = "100%";
			upperTable.Attributes["border"] = "0";
			upperTable.Attributes["cellspacing"] = "0";
			upperTable.Attributes["cellpadding"] = "0";
			upperTable.Attributes["class"] = "CSS_Control";

			#region ************* wiersz nr 01 ****************
			HtmlTableRow tableRow = new HtmlTableRow();
			HtmlTableCell tableCell = new HtmlTableCell();
			tableRow.Cells.Add(tableCell);

			tableCell.Attributes["class"] = "CSS_PanelTable";
			upperTable.Rows.Add(tableRow);
			#endregion

			#region ******************** Utworzenie i dodanie do komórki kontrolki: reportsViewer *****************
			// The viewer loads its own report settings in Page_Load, so this page gives it
			// nothing.
			ReportsViewer report = new Report.ReportsViewer();

			tableCell.Controls.Add(report);
			#endregion

			#endregion
			// One returned control replaces everything in the master form in Handler.OnPreInit.
			return new List<Control> { upperTable };

		}

		/// <summary>
		/// Metoda ustawiająca uprawnienie do strony.
		/// </summary>
		/// <returns></returns>
		protected override bool HasPageAccess()
		{
			#region pobranie informacji przekazanych w adresie (@)
			// The report path is read here again, before the viewer loads, so access is checked
			// for the same path the viewer will open.
			ReportNavigationData reportNavigationData;

			if (!NavigationManager.TryParseQueryString(out reportNavigationData))
				throw new Exception(Lang.BrakParametrowWymaganychDoWyswietleniaRaportu);
			#endregion

			#region odczyt raportu
			var reportAccess = ObjectBuilder.GetInstance<IReportAccess>();
			// The result depends only on the report path; the report parameters are not part of
			// the check.
			return reportAccess.CheckAccess(reportNavigationData.ReportPath);
			#endregion

		}

		#endregion

	}
}
