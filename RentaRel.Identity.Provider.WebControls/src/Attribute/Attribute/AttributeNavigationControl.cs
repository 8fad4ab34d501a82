// File implements web control to edit attribute for user types.
// Plik zawiera implementację kontrolki do edycji atrybutów dla obiektów z aplikacji.

using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Identity.Provider.WebControls.Attribute.Resources;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.Attribute.Attribute {
    
    /// <summary>
    /// Hosts a ControlNavigator that steps through the attribute screens: object-type list,
    /// attribute list, attribute edit, attribute order, history and designer.
    /// </summary>
    public class AttributeNavigationControl : WebControl, INamingContainer, IPageNavigator {
        protected ControlNavigator m_navigator;

        public AttributeNavigationControl()
            : base() {
            this.m_navigator = new ControlNavigator();
            // Wired in the constructor so key resolution is in place before any navigation
            // happens.
            this.m_navigator.MoveTo += new ControlNavigator.MoveToHandler(Navigator_MoveTo);
        }

        /// <summary>
        /// Picks the next step: an explicit key in the navigation arguments wins; otherwise the
        /// NextKey of the control at ControlIndex is used, e.g. leaving the type list (index 0)
        /// without a key goes to "AttributeSearch". The entry at ControlIndex is cast to
        /// NavigateControl.
        /// </summary>
        string Navigator_MoveTo(string a_strCurrentKey, ref Framework.Web.Core.Navigation.QueryArgNavigation e) {
            if (!string.IsNullOrEmpty(e.Key)) {
                return e.Key;
            }
            return ((NavigateControl)this.m_navigator.NavigateControls[this.m_navigator.ControlIndex]).NextKey;
        }

        # region Controls

        protected override void CreateChildControls() {
            base.CreateChildControls();
            Table tbl = new Table();
            // The inner table takes this control's Width.
            tbl.Width = this.Width;
            tbl.CellSpacing = 0;
            tbl.CellPadding = 0;
            TableRow tr = new TableRow();
            TableCell tc1 = new TableCell();
            tc1.Width = new Unit(30.0, UnitType.Percentage);
            tc1.Controls.Add(this.m_navigator);
            // Registration order sets the indexes ControlIndex refers to; only the first two
            // entries chain through NextKey, so the later steps are reached with an explicit key.
            this.m_navigator.NavigateControls.Add(new VipNavigateControl<AttributeObjectTypeSearch>(PolishResources.ListTypeObjects) { NextKey = "AttributeSearch" });
            this.m_navigator.NavigateControls.Add(new VipNavigateControl<AttributeSearch>(PolishResources.ListAttributes) { NextKey = "AttributeEdit" });
            this.m_navigator.NavigateControls.Add(new VipNavigateControl<AttributeEdit>(PolishResources.EditAttribute));
            this.m_navigator.NavigateControls.Add(new VipNavigateControl<AttributeEditOrder>(PolishResources.AttributesOrder));
            this.m_navigator.NavigateControls.Add(new VipNavigateControl<HistoryItemsList>(PolishResources.History));
            this.m_navigator.NavigateControls.Add(new NavigateControl { Path = "~/Controls/Designer.ascx", Key = "Designer", Title = PolishResources.Designer });
            this.m_navigator.RemoveDataFromPrevPages = true;

            tr.Cells.Add(tc1);
            tbl.Rows.Add(tr);
            this.Controls.Add(tbl);
        }
        
        #endregion

        #region IPageNavigator Members

        /// <summary>
        /// Exposes the same navigator instance for IPageNavigator.
        /// </summary>
        public Framework.Web.Core.Navigation.INavigator Navigator {
            get { return this.m_navigator; }
        }
        #endregion

    }
}
