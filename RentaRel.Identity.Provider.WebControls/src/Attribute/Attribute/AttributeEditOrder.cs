/*
 * Takes an object-type GUID from the navigation parameters, shows that type's description and
 * identifier in a header, and lists the type's attributes as labels in the left of two
 * side-by-side containers. InitControl parses the GUID on first load only and keeps it in view
 * state, so postbacks reuse it without parsing again. BindData runs from OnPreRender, after
 * postback events, and fills the left container; nothing in this file adds to the right one.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Attribute.ServiceLayer.DataTransfer;
using Attribute.ServiceLayer.Interfaces;

using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;

namespace RentaRel.Identity.Provider.WebControls.Attribute.Attribute {
    public class AttributeEditOrder : AttributeModuleControl, IControlState<StateItemAttribute> {
        private StateItemAttribute m_controlState;
        private readonly ClientBehaviorControl m_left;
        private readonly ClientBehaviorControl m_right;
        private readonly AttributeInfoTable m_attributeInfo;

        # region Controls

        public AttributeEditOrder() {
            this.m_left = new ClientBehaviorControl();
            this.m_right = new ClientBehaviorControl();
            this.m_attributeInfo = new AttributeInfoTable();
        }

        #endregion
        # region Fields

        // Stan kontrolki
        public StateItemAttribute ControlState {
            get {
                // Created lazily, so the getter never returns null; assigning null just yields a
                // fresh empty state on the next read.
                if (this.m_controlState == null) this.m_controlState = new StateItemAttribute();
                return this.m_controlState;
            }
            set { this.m_controlState = value; }
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();
            
            // Główna tabela
            var tbl = new Table();
            var tr = new TableRow();
            var td = new TableCell();

            tbl.Width = new Unit(100, UnitType.Percentage);
            tbl.Rows.Add(tr);

            tr.Cells.Add(td);
            // The info panel is already built by the AttributeInfoTable constructor; spanning two
            // columns stretches it across both containers in the row below.
            td.Controls.Add(this.m_attributeInfo.AttributeInfo);
            td.ColumnSpan = 2;
            // Wiersz 1 tbl_02 -- kolumny do przenoszenia
            tr = new TableRow();
            tbl.Rows.Add(tr);

            // Lewa strona przenoszenia
            td = new TableCell();
            tr.Cells.Add(td);
            td.Controls.Add(this.m_left);

            // Prawa strona przenoszenia
            td = new TableCell();
            tr.Cells.Add(td);
            td.Controls.Add(this.m_right);

            this.Controls.Add(tbl);

        }

        #endregion

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            this.BindData();
        }


        public override void InitControl(QueryArgNavigation a_navigationArg) {
            base.InitControl(a_navigationArg);
            // On postback the GUID is already in view state, so parsing and the service lookup are
            // skipped.
            if (this.Page.IsPostBack) return;
            if (a_navigationArg.Params.ContainsKey("ObjectType")) {
                try {
                    // new Guid throws FormatException for malformed text and ArgumentNullException
                    // for null; both are caught, leaving ObjectType null so BindData lists
                    // nothing.
                    this.ObjectType = new Guid(a_navigationArg.Params["ObjectType"]);

                    int count;
                    // Asks for at most one object (start 0, count 1) for this type; if none comes
                    // back the header labels keep their empty text.
                    var obj = AttributeConfigurationServices.GetAttributeObjects(this.ObjectType, null, 0, 1, null, null, out count).FirstOrDefault();
                    if (obj != null) {
                        this.m_attributeInfo.ObjectType.Text = obj.ObjectType.ToString();
                        this.m_attributeInfo.ObjectName.Text = obj.Description;
                    }
                } catch(ArgumentNullException) {
                    this.ObjectType = null;
                } catch(FormatException) {
                    this.ObjectType = null;
                }
            }
        }
        protected static IAttributeConfigurationServices AttributeConfigurationServices {
            get { return ObjectBuilder.GetInstance<IAttributeConfigurationServices>(); }
        }

        private Guid? ObjectType {
            get {
                if (this.ViewState["ObjectType"] == null) return null;
                // The value is stored as a Guid? and read back by converting it to text and
                // parsing it again.
                return new Guid(this.ViewState["ObjectType"].ToString());
            }
            set { this.ViewState["ObjectType"] = value; }
        }

        /// <summary>
        /// Called on every request, so the labels are rebuilt from the service each time rather
        /// than restored from view state.
        /// </summary>
        private void BindData() {
            if (this.ObjectType.HasValue) {
                int count;
                // Each returned attribute becomes a wrapper holding a label with its name,
                // appended to the left container in the order the service returns them.
                foreach (AttributeTemplateDT dt in AttributeConfigurationServices.GetAttributes(this.ObjectType.Value, null, null, null, "Index", true, out count)) {
                    var control = new ClientBehaviorControl();
                    var label = new Label();
                    label.Text = dt.Name;
                    control.Controls.Add(label);
                    this.m_left.Controls.Add(control);
                }
            }
        }

    }
}
