/*
 * Shows error, warning or info messages. On a BasePage each message is forwarded to the page's
 * matching method and the control shows nothing itself. Otherwise each message adds a row to a
 * full-width table, which stays hidden until the first message arrives, and the row's cell gets
 * the CSS class configured for that message type.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web;

namespace RentaRel.Identity.Provider.WebControls.Common
{
	public class MessageControl : CompositeControl, INamingContainer
	{
		Table m_messageTable;

		public MessageControl()
		{
			// Default CSS classes for the three message types; GetStyle reads them when it builds
			// a message row.
			ErrorStyle = "CSS_Error";
			InfoStyle = "CSS_Info";
			WarningStyle = "CSS_Warning";
		}

		public string ErrorStyle { get; set; }
		public string InfoStyle { get; set; }
		public string WarningStyle { get; set; }

		protected override void CreateChildControls()
		{
			Controls.Clear();

			m_messageTable = new Table();
			m_messageTable.Visible = false;
			m_messageTable.Width = Unit.Percentage(100);
			m_messageTable.CellSpacing = 0;
			m_messageTable.CellPadding = 0;

			Controls.Add(m_messageTable);
		}

		/// <summary>
		/// The BasePage route returns before child controls are touched, so the table is only built
		/// on the fallback route. An unrecognised type throws on the BasePage route, but on the
		/// table route it only gets an empty CSS class.
		/// </summary>
		protected internal void AddMessage(string a_message, Framework.Web.WebControls.VALIDATOR_TYPE a_type = Framework.Web.WebControls.VALIDATOR_TYPE.ERROR)
		{
			var basePage = Page as BasePage;
			if (basePage != null)
			{
				switch (a_type)
				{
					case Framework.Web.WebControls.VALIDATOR_TYPE.ERROR:
						basePage.AddErrorMessage(a_message);
						break;
					case Framework.Web.WebControls.VALIDATOR_TYPE.WARNING:
						basePage.AddWarningMessage(a_message);
						break;
					case Framework.Web.WebControls.VALIDATOR_TYPE.INFO:
						basePage.AddInfoMessage(a_message);
						break;
					default:
						throw new System.ArgumentOutOfRangeException(nameof(a_type), a_type, null);
				}
				return;
			}

			EnsureChildControls();

			m_messageTable.Visible = true;

			TableRow tableRow = new TableRow();
			TableCell tableCell = new TableCell();
			tableCell.CssClass = GetStyle(a_type);
			tableCell.Width = Unit.Percentage(100);
			tableCell.Style[HtmlTextWriterStyle.TextAlign] = "left";
			tableCell.Controls.Add(
				new Label
				{
					Text = a_message
				});

			tableRow.Cells.Add(tableCell);
			m_messageTable.Controls.Add(tableRow);
		}

		string GetStyle(Framework.Web.WebControls.VALIDATOR_TYPE a_type)
		{
			switch (a_type)
			{
				case Framework.Web.WebControls.VALIDATOR_TYPE.ERROR:
					return ErrorStyle;
				case Framework.Web.WebControls.VALIDATOR_TYPE.INFO:
					return InfoStyle;
				case Framework.Web.WebControls.VALIDATOR_TYPE.WARNING:
					return WarningStyle;
				default:
					return string.Empty;
			}
		}
	}
}
