using System;
using System.Web.UI.WebControls;

using HierarchyToApplicationIntegration.DomainModel;
using Unit = HierarchyToApplicationIntegration.DomainModel.Unit;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;

namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy
{
	/// <summary>
	/// Klasa implementuj¹ca panel wyszukiwania danych o jednostkach hierarchii.
	/// </summary>
	public class HierarchyUnitSearch : HierarchyBaseSearch<Unit>
	{       
        /// <summary>
        /// Opens the selected unit's view page with its hierarchy id and the application name.
        /// </summary>
        protected override void m_show_Click(object sender, EventArgs e)
		{
            // Skips navigation when no row is selected, so reading the first selected value cannot
            // fail on an empty selection.
            if (m_searchPanel.IsRowSelected()) {
				var data = new QueryArgNavigation();
				data.Key = "HierarchyUnitView";
				data.CommandName = "HierarchyUnitView";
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
            if (m_searchPanel.IsRowSelected()) {
				var data = new QueryArgNavigation();
				// The previous page receives the chosen unit under this parameter name, not the
				// one used for persons.
				data.Params.Add("HierarchyUnitId", m_searchPanel.ResultGrid.SelectedValues[0]);
				MovePrev(data);
			}
		}
	}


    /// <summary>
    /// Klasa implementuj¹ca podgl¹d danych o jednostce hierarchii.
    /// </summary>
    public class HierarchyUnitView : HierarchyBaseView<Unit>
    {
    }

}
