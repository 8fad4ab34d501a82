using System;

using HierarchyToApplicationIntegration.DomainModel;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core.Navigation;

namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy
{
	/// <summary>
	/// Klasa implementuj¹ca panel wyszukiwania danych o osobach z hierarchi.
	/// </summary>
	public class HierarchyPersonSearch : HierarchyBaseSearch<Person>
	{        
        /// <summary>
        /// Opens the selected person's view page, passing its hierarchy id and the application name
        /// shown in the panel.
        /// </summary>
        protected override void m_show_Click(object sender, EventArgs e)
		{
            // With no selected row the click does nothing, so SelectedValues[0] is only read when
            // a row exists.
            if (m_searchPanel.IsRowSelected())
			{
				var data = new QueryArgNavigation();
				data.Key = "HierarchyPersonView";
                // The command matches the key here, as in the unit search where both are the
                // view.
                data.CommandName = "HierarchyPersonView";
				data.Params.Add("HierarchyId", m_searchPanel.ResultGrid.SelectedValues[0]);
                data.Params.Add("ApplicationName", m_ApplicationName.Text);
				MoveNext(data);
			}
		}

		/// <summary>
		/// Obsluga akcji wybrania (zdarzenie przycisku)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void m_choose_Click(object sender, EventArgs e)
		{
            // Does nothing unless a row is selected.
            if (m_searchPanel.IsRowSelected())
			{
				var data = new QueryArgNavigation();
				// Only the id goes back to the previous page under this parameter name, which the
				// caller must read under the same name.
				data.Params.Add("HierarchyPersonId", m_searchPanel.ResultGrid.SelectedValues[0]);
				MovePrev(data);
			}
		}
	}

    /// <summary>
    /// Klasa implementuj¹ca podgl¹d danych o osobie z hierarchii.
    /// </summary>
    public class HierarchyPersonView : HierarchyBaseView<Person> {
    }
}
