#pragma warning disable 1591

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit {
    
    
    /// <summary>
    /// UnitSearch class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class UnitSearch {
        
        /// <summary>
        /// m_searchPanel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Identity.Provider.WebControls.Common.SearchPanel m_searchPanel;
        
        /// <summary>
        /// m_IdUnit control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Identity.Provider.WebControls.Common.TextBoxControlExt m_IdUnit;
        
        /// <summary>
        /// m_IdUnit2 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Identity.Provider.WebControls.Common.TextBoxControlExt m_IdUnit2;
        
        /// <summary>
        /// m_Name control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Identity.Provider.WebControls.Common.TextBoxControlExt m_Name;

        /// <summary>
        /// m_City control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Identity.Provider.WebControls.Common.TextBoxControlExt m_City;
        
        /// <summary>
        /// m_Street control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Identity.Provider.WebControls.Common.TextBoxControlExt m_Street;
        
        /// <summary>
        /// m_Type control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Framework.Web.WebControls.DropDownListControl m_Type;
        
        /// <summary>
        /// m_Active control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Framework.Web.WebControls.DropDownListControl m_Active;
        
        /// <summary>
        /// m_publish control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Framework.Web.WebControls.DropDownListControl m_publish;

        /// <summary>
        /// m_New control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_New;
        
        /// <summary>
        /// m_Delete control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_Delete;
        
        /// <summary>
        /// m_Edit control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_Edit;
        
        /// <summary>
        /// m_merge control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_merge;
        
        /// <summary>
        /// m_Show control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_Show;
        
        /// <summary>
        /// m_confirm control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Framework.Web.WebControls.DialogBoxControl m_confirm;
        
        /// <summary>
        /// m_confirmMerging control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::RentaRel.Framework.Web.WebControls.DialogBoxControl m_confirmMerging;

        /// <summary>
        /// m_addUnit control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_addUnit;

        /// <summary>
        /// m_back control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_back;
        
        /// <summary>
        /// m_choose control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button m_choose;
        
        /// <summary>
        /// m_addUnitPanel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel m_addUnitPanel;
        
        /// <summary>
        /// m_editUnitPanel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel m_editUnitPanel;
        
        /// <summary>
        /// m_readOnly control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        private global::RentaRel.Framework.Web.WebControls.ReadOnlyControl m_readOnly;
        
        /// <summary>
        /// m_infoPanel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        private global::System.Web.UI.WebControls.Panel m_infoPanel;
        
        /// <summary>
        /// m_labelHierarchyName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label m_labelHierarchyName;
        
        /// <summary>
        /// m_HierarchyName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        private global::System.Web.UI.WebControls.Label m_HierarchyName;
        
        /// <summary>
        /// m_labelUnitName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label m_labelUnitName;
        
        /// <summary>
        /// m_UnitName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        private global::System.Web.UI.WebControls.Label m_UnitName;
        
        /// <summary>
        /// m_labelAction control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label m_labelAction;
        
        /// <summary>
        /// m_ActionTaken control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        private global::System.Web.UI.WebControls.Label m_ActionTaken;
    }
}
#pragma warning restore 1591
