/*
 * Loads one integration event from the service during InitControl, then renders it as label/value
 * rows followed by a back button. InitControl sets ChildControlsCreated to false, so the table is
 * rebuilt from the freshly loaded event even if child controls were already created.
 */
using System;
using System.Web.UI.WebControls;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using UserIntegration.ServiceLayer;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Report
{
    /// <summary>
    /// Szczegóły zdarzenia integracji o identyfikatorze z parametru nawigacji "ID", z powrotem do listy.
    /// </summary>
    public class EventsDetails : NavigableMessageControl
    {
        private EventDT m_event;

        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);
            // A non-numeric "ID" parameter makes int.Parse throw before any content is built.
            m_event = ObjectBuilder.GetInstance<IEventsServices>().Get(int.Parse(a_NavigationArg.Params["ID"]));
            ChildControlsCreated = false;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            var table = new Table { CssClass = "CSS_InfoTable" };
            // If no event is returned, the page shows only an empty table and the back button.
            if (m_event != null)
            {
                AddRow(table, PolishResources.ID, m_event.Identifier.ToString());
                AddRow(table, PolishResources.AccountName, m_event.AccountName);
                // The date format is fixed and uses a 24-hour clock, for example "2020-01-31
                // 14:05:09".
                AddRow(table, PolishResources.Date, m_event.Date.ToString("yyyy-MM-dd HH:mm:ss"));
                AddRow(table, PolishResources.Source, m_event.Source);
                AddRow(table, PolishResources.ClientInfo, m_event.ClientInfo);
                AddRow(table, PolishResources.Exception, m_event.Exception);
            }
            Controls.Add(table);
            var back = new Button { ID = "m_return", Text = PolishResources.Return, CssClass = "CSS_Button" };
            back.Click += (s, e) => MovePrev(new QueryArgNavigation());
            Controls.Add(back);
        }

        private static void AddRow(Table a_table, string a_label, string a_value)
        {
            var row = new TableRow();
            row.Cells.Add(new TableCell { Text = a_label + ":", CssClass = "CSS_LabelInfo" });
            // TableCell.Text is written to the page as is, so values are HTML-encoded. A null
            // value becomes an empty cell, while labels from resources are not encoded.
            row.Cells.Add(new TableCell { Text = System.Web.HttpUtility.HtmlEncode(a_value), CssClass = "CSS_TextInfo" });
            a_table.Rows.Add(row);
        }
    }
}
