/*
 * Exports the rows of a list viewer to a downloadable file in one of three ranges: the current
 * page, all rows, or the selected rows. IsAllowed turns down an empty selection or an empty list
 * before ExecuteAction runs. GetListData picks the row source for the chosen range. Each source
 * loads a DataTable through GetDataFromList, which reorders the columns to match the list
 * configuration, and then pairs those columns with their visual column definitions. The chosen
 * output format prepares the file, which is kept in session and fetched through a client-side
 * redirect to the session download address.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
   using System;
   using System.Collections.Generic;
   using System.Data;
   using System.Globalization;
   using System.Linq;
   using System.Text;
   using System.Web.UI;
   using Common.ActionFramework;
   using Common.DynamicValues;
   using Common.LayoutStructure;
   using Common.Navigation;
   using Common.Navigation.Data;
   using Common.Navigation.Interfaces;
   using Common.Web;
   using Common.Web.Utility;
   using Lists.ActionData;
   using Lists.Columns;
   using Lists.Export;
   using Lists.Export.Output;
   using Lists.Web.Interfaces.ViewData;
   using Web.ActionResults;
   using ExecutionContext;
   using Framework;
   using Framework.Mvc.Security;
   using Framework.UserMessages;
   using Context = ExecutionContext.ListExecutionContext;

   public class ExportListAction : ListAction<ExportListActionData>
   {
      public override SelectionMode SupportedSelectionMode
      {
         get
         {
            return SelectionMode.SelectionIndependent;
         }
      }

      protected override bool IsAllowed()
      {
         // A selected-rows export with nothing selected is turned down before any data is loaded.
         if( this.Data.ExportRange == ExportListActionData.ExportRanges.SelectedRows && this.Context.ListViewer.SelectedElements.Length == 0 )
         {
            UserMessage.ShowError( Resources.Lang.Web.NieZostalZaznaczonyZadenWiersz, Resources.Lang.Web.ProszeZaznaczycWierszeDoEsportu, Resources.Lang.Web.Eksport );
            return false;
         }
         // When rows are selected, no row count is needed, so the list is not queried.
         if( this.Data.ExportRange == ExportListActionData.ExportRanges.SelectedRows )
            return true;
         int rowCount;
         // For the page and all ranges, the list is loaded only to read its total row count; zero
         // rows stops the export with an error.
         this.Context.ListViewer.GetDataFromList( out rowCount );
         if( rowCount != 0 )
            return true;
         UserMessage.ShowError( Resources.Lang.Web.ListNiePosiadaZadnychWierszy, Resources.Lang.Web.NieMoznaWyeksportowacPustejListy, Resources.Lang.Web.Eksport );
         return false;
      }

      protected override void ExecuteAction()
      {
         GenerateFile( this.Context, this.Data );
      }

      private void GenerateFile( Context a_context, ExportListActionData a_exportListActionData )
      {
         ListData listData = this.GetListData( a_context, a_exportListActionData );
         OutputFileAbstract outputFormat = a_exportListActionData.OutputFormat.GetValue( this );
         outputFormat.Prepare( listData );

         // The file details are stored in session under the output file name, so a later export
         // with the same name replaces the earlier entry; that name is also the last segment of
         // the download URL.
         a_context.CurrentPage.Session[outputFormat.OutputFileName] = new FileDetails( outputFormat, GetOutputEncoding() );
         var reportUrl = a_context.CurrentPage.ResolveUrl( "~/SessionFileDownload/" + outputFormat.OutputFileName );
         // The script runs on document ready and sends the browser to the encrypted download URL
         // to start the file transfer.
         var javaScript = "$(function(){document.location.href='" + UrlEncryptor.EncryptUrl( reportUrl ) + "';});";
         a_context.CurrentPage.ClientScript.RegisterClientScriptBlock( typeof( FileDetails ), "SessionFileDownload", javaScript, true );
      }

      private ListData GetListData( Context a_context, ExportListActionData a_exportListActionData )
      {
         ListData listData = null;
         // Names of all configured columns; GetColumns later keeps only the data columns whose
         // names are in this set.
         var displayedColumns = a_context.ListViewer.ListDefinition.ConfigList.Columns.Select( a_columnDefinition => a_columnDefinition.ColumnName );
         switch( a_exportListActionData.ExportRange )
         {
            case ExportListActionData.ExportRanges.ActivePage:
               listData = this.GetItemsOnCurrentPage( a_context, displayedColumns );
               break;
            case ExportListActionData.ExportRanges.All:
               listData = this.GetAllItems( a_context, displayedColumns );
               break;
            case ExportListActionData.ExportRanges.SelectedRows:
               listData = this.GetSelectedItems( a_context, displayedColumns );
               break;
         }

         return listData;
      }

      /// <summary>
      /// Loads the requested page and passes the total item count out through the out parameter;
      /// the table comes back with its columns reordered by Sort.
      /// </summary>
      private DataTable GetDataFromList( Context a_context, int a_pageNo, out int a_allItems )
      {
         var dataTable = a_context.ListViewer.GetDataFromList( out a_allItems, a_pageNo );
         return Sort( a_context.ListViewer.ListDefinition.ConfigList.Columns, dataTable );
      }

      private ListData GetAllItems( Context a_context, IEnumerable<string> a_visibleColumns )
      {
         var rows = this.GetAllItemsAsDataRows( a_context, out var dataTable );
         var columns = this.GetColumns( dataTable, a_visibleColumns, a_context );

         return new ListData( a_context.ListViewer.ListDefinition, rows, columns, this, Data );
      }

      private List<DataRow> GetAllItemsAsDataRows( Context a_context, out DataTable a_dataTable )
      {
         // Paging is switched off so that the request for page 0 returns every row; the finally
         // block restores the earlier setting even if loading throws, since otherwise the viewer's
         // definition would stay unpaged.
         var wasPaging = a_context.ListViewer.ListDefinition.AllowPaging;
         a_context.ListViewer.ListDefinition.AllowPaging = false;

         try
         {
            var list = new List<DataRow>();
            var allItems = 0;
            a_dataTable = this.GetDataFromList( a_context, 0, out allItems );
            list.AddRange( GetRows( a_dataTable ) );

            return list;
         }
         finally
         {
            a_context.ListViewer.ListDefinition.AllowPaging = wasPaging;
         }
      }

      private ListData GetItemsOnCurrentPage( Context a_context, IEnumerable<string> a_visibleColumns )
      {
         var state = a_context.ListViewer.SnapshotState();
         // The snapshot page index is lowered by one before it is passed on, so page 3 of the
         // viewer is requested as index 2; this matches the index 0 that GetAllItemsAsDataRows
         // uses for the first page.
         var dataTable = this.GetDataFromList( a_context, state.CurrentPageIndex - 1, out _ );
         var rows = GetRows( dataTable );
         var columns = this.GetColumns( dataTable, a_visibleColumns, a_context );

         return new ListData( a_context.ListViewer.ListDefinition, rows, columns, this, Data );
      }

      private ListData GetSelectedItems( Context a_context, IEnumerable<string> a_visibleColumns )
      {
         // All rows are loaded and then filtered in memory, so selected rows on any page are
         // found.
         var allItems = this.GetAllItemsAsDataRows( a_context, out var dataTable );

         // Filtering is skipped when no rows were loaded.
         var rows = allItems.Count > 0 ? Filter( allItems, a_context.ListViewer.SelectedElements, a_context.ListViewer.ListDefinition.DataLoaderDefinition.LoaderInstance.PrimaryKey ) : allItems;
         var columns = this.GetColumns( dataTable, a_visibleColumns, a_context );

         return new ListData( a_context.ListViewer.ListDefinition, rows, columns, this, Data );
      }

      private static DataTable Sort( IList<ColumnDefinition> a_columnDefinitions, DataTable a_dataTableToSort )
      {
         // Moves each configured column to the position it has in the configuration, and columns
         // that are not configured end up after them. Example: configuration B, A on a table A, B,
         // C gives B, A, C.
         for( var i = 0; i < a_columnDefinitions.Count; i++ )
         {
            var columnDefinition = a_columnDefinitions[i];
            var dataColumn = a_dataTableToSort.Columns[ columnDefinition .ColumnName];
            dataColumn.SetOrdinal( i );
         }

         return a_dataTableToSort;
      }

      private static List<DataRow> Filter( IEnumerable<DataRow> a_dataRows, IEnumerable<object> a_indexes, string a_primaryKey )
      {
         // A row is kept when any selected element equals the string form of the row's primary key
         // value; each row is checked against the whole selection.
         return a_dataRows
            .Where( row => a_indexes.Any( index => index.Equals( row[a_primaryKey].ToString() ) ) )
            .ToList();
      }

      private static IEnumerable<DataRow> GetRows( DataTable a_dataTable )
      {
         // A null table gives an empty row list rather than null, so callers can always build
         // ListData.
         if( a_dataTable == null )
         {
            return new List<DataRow>();
         }

         return a_dataTable.Rows
            .OfType<DataRow>()
            .Select( row => row )
            .ToList();
      }

      private List<ListData.ColumnInfo> GetColumns( DataTable a_dataTable, IEnumerable<string> a_definedColumns, Context a_context )
      {
         if( a_dataTable == null )
         {
            return new List<ListData.ColumnInfo>();
         }

         // Join keeps the data table's column order and drops columns that have no visual column
         // definition; the Where then drops columns not named in the configured set.
         return a_dataTable.Columns
            .OfType<DataColumn>()
            .Join(
               a_context.ListViewer.ListDefinition.ConfigList.Columns.OfType<VisualColumnDefinition>(),
               dataColumn => dataColumn.ColumnName,
               visualColumnDefinition => visualColumnDefinition.ColumnName,
               ( dataColumn, visualColumnDefinition ) => new { dataColumn, visualColumnDefinition } )
            .Where( t => a_definedColumns.Any( a_columnName => a_columnName == t.dataColumn.ColumnName ) )
            .Select( t => new ListData.ColumnInfo( t.dataColumn.ColumnName, t.visualColumnDefinition, this ) )
            .ToList();
      }

      private static Encoding GetOutputEncoding()
      {
         // Uses the ANSI code page of the current UI culture, e.g. 1250 for Polish, and falls back
         // to UTF-8 when the culture reports code page 0.
         var codePage = CultureInfo.CurrentUICulture.TextInfo.ANSICodePage;
         return !codePage.Equals( 0 ) ? Encoding.GetEncoding( codePage ) : Encoding.UTF8;
      }
   }
}
