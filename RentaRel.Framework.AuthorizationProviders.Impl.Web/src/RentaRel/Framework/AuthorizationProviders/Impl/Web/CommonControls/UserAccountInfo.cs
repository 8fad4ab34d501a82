/*
 * Renders a two-row table of read-only text boxes with the labels "Login" and "Nazwa
 * użytkownika:". The table is built during OnInit and added to the control's own children. Both
 * boxes show "..." as their text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VExceptionHandler.UserInfo;

namespace RentaRel.Framework.AuthorizationProviders.Impl.Web.CommonControls
{
  /// <summary>
  /// Kontrolka umożliwiająca wyświetlić informację o zalogowanym użytkowniku
  /// </summary>
  [ToolboxData( "<{0}:UserInfo runat=server></{0}:UserInfo>" )]
  public class UserAccountInfo : WebControl
  {
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      // Building here adds the children during initialisation, before view state is loaded later
      // in the page life cycle.
      FillControlCollection();
    }
    
    #region Protected methods
    /// <summary>
    /// Tworzy i wypełnia domyślna kolekcje kontrolek
    /// </summary>
    protected void FillControlCollection()
    {
      // Tworzymy kontrolki wewnętrzny na podkontrolki
      CreateChildControls();
      // Zero spacing and padding keep the label cells and box cells flush against each other.
      Table _table = new Table();
      _table.CellSpacing = 0;
      _table.CellPadding = 0;
      // Wiersz nazwy konta
      TableRow _row = new TableRow();
      TableCell _cell = new TableCell();
      TableCell _cellInput = new TableCell();
      Label _labelAccountName = new Label();
      _labelAccountName.Text = "Login";
      _cell.Controls.Add( _labelAccountName );
      TextBox _textAccountName = new TextBox();
      _textAccountName.Text = "...";
      _textAccountName.ReadOnly = true;
      _cellInput.Controls.Add( _textAccountName );
      _row.Cells.Add( _cell );
      _row.Cells.Add( _cellInput );
      _table.Rows.Add( _row );
      // Wiersz pełnej nazwy użytkownika
      _row = new TableRow();
      _cell = new TableCell();
      _cellInput = new TableCell();
      Label _labelAccountComments = new Label();
      _labelAccountComments.Text = "Nazwa użytkownika:";
      _cell.Controls.Add( _labelAccountComments );
      TextBox _textAccountComments = new TextBox();
      _textAccountComments.Text = "...";
      _textAccountComments.ReadOnly = true;
      _cellInput.Controls.Add( _textAccountComments );
      _row.Cells.Add( _cell );
      _row.Cells.Add( _cellInput );
      _table.Rows.Add( _row );

      // Dodaj tabelę do kontrolki nadrzędnej
      Controls.Add( _table );
    }
    #endregion
  }
}
