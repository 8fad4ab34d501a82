/*
 * Base for form fields whose value is a dictionary item chosen by Guid. Its inner control selects
 * items by id, and concrete subclasses supply the list through GetDictionaryElements and
 * FillListItems. Both reading and saving depend on Form.UseNewDataStructures. With new structures
 * the item id is read from "Id" and saved as a Guid to IdDataSource. With the old structures it is
 * read from "ItemId", and the full dictionary element is loaded and saved to DataSource. If a
 * stored id cannot be selected in the list, the user sees an error and a warning is logged.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Core.Dictionaries.Impl;
using RentaRel.BusinessPlatform.Common.Constants;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.DictionaryProvider;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Utility;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(DictionaryControlDefinition))]
    public abstract class DictionaryControl<T> : DataBoundControl<T>, IDictionaryControlDefinition, ICustomEventHandlerControl, IValidableControl where T : WebControl, IDictionaryControl, new()
    {
        #region Fields

        public new DictionaryControlDefinition Definition
        {
            get { return (DictionaryControlDefinition)base.Definition; }
        }

        /// <summary>
        /// Target path for the selected item id when Form.UseNewDataStructures is set; Save uses
        /// DataSource otherwise.
        /// </summary>
        public VtsPathWrapper IdDataSource { get; }

        public DynamicValue<bool> AdditionalLackData { get; set; }

        public DynamicValue<string> AdditionalText { get; set; }

        public List<AdditionalFieldValidator> AddValidations { get; set; }

        public Guid DataSourceView { get; set; }

        public DictionaryDisplayType DicDisplayType { get; set; }

        public string DisplayAttributes { get; set; }

        public DynamicValue<Guid> SelectedView { get; set; }

        public bool TryLocalizeValues { get; set; }

        #endregion Fields

        protected DictionaryControl(DictionaryControlDefinition a_boDicitonaryPresenter)
            : base(a_boDicitonaryPresenter)
        {
            AdditionalLackData = a_boDicitonaryPresenter.AdditionalLackData;
            AdditionalText = a_boDicitonaryPresenter.AdditionalText;
            AddValidations = a_boDicitonaryPresenter.AddValidations;
            DataSourceView = a_boDicitonaryPresenter.DataSourceView;
            DicDisplayType = a_boDicitonaryPresenter.DicDisplayType;
            DisplayAttributes = a_boDicitonaryPresenter.DisplayAttributes;
            SelectedView = a_boDicitonaryPresenter.SelectedView;
            TryLocalizeValues = a_boDicitonaryPresenter.TryLocalizeValues;
            IdDataSource = a_boDicitonaryPresenter.IdDataSource;
        }

        protected abstract List<KeyValuePair<string, Guid>> GetDictionaryElements(Guid a_gVersion, string a_strDataSource, DictionaryDisplayType a_enDicDisplayType, string a_strDisplayAttributes);

        public override string ValidClientId
        {
            // Points at the inner control, so label "for" attributes and postback targets refer to
            // the actual input element.
            get { return InnerCtl.ClientID; }
        }

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl);
        }

        protected override void DisplayValue(object a_oValue)
        {
	        // The stored value is a data element whose id field is "Id" under the new data
	        // structures and "ItemId" otherwise; a null value leaves the selection untouched.
	        var idFromValue = ((IDataElement)a_oValue)?.Get(Definition.UseNewDataStructures ? "Id" : "ItemId");
            if (idFromValue != null)
                FillListItems((Guid)idFromValue, false);

            string strId = (idFromValue != null) ? idFromValue.ToString() : string.Empty;
            if (string.IsNullOrEmpty(strId)) return;

            Guid itemId = new Guid(strId);

            // An empty Guid is not selected; the check below then compares against Guid.Empty.
            if (itemId != Guid.Empty)
                InnerCtl.SelectValue(itemId);

            // Value selected in InnerCtrl.
            if (InnerCtl.ValueSelected.Value == itemId) return;

            string sErrorMessage = string.Format(FormsWeb.KontrolkaSlownikowa0WczytanyElementOIdentyfikatorze1NieIstniejeWkolekcjiSlownikowej, Name, new DictionaryDataAccess().GetDictionaryItemName(itemId), itemId);
            UserMessage.ShowError(sErrorMessage, FormsWeb.Blad);
            Logger.LogWarning(sErrorMessage);
        }

        protected internal override object FieldCurrentValue
        {
            get
            {
                // An empty selection and Guid.Empty both map to null; any other text is parsed as
                // a Guid.
                if (string.IsNullOrEmpty(InnerCtl.SelectedValue))
                    return null;

                var id = new Guid(InnerCtl.SelectedValue);

                return id != Guid.Empty ? id : (object)null;
            }
        }

        public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
        {
            // The base call displays the value first. The selected view is then pushed only to
            // DictionaryComboBoxControl inner controls, and the description to any inner control.
            base.Page_PreRenderComplete(a_sender, a_e);
            
            if (!DynamicValue.IsNullOrEmpty(SelectedView) && InnerCtl is DictionaryComboBoxControl)
                ((DictionaryComboBoxControl)(object)InnerCtl).SelectedView = SelectedView.GetValue(this);

            InnerCtl.Description = DynamicValue.GetValueOrDefault(Description, this);
        }

        protected override void FillControlCollection()
        {
            base.FillControlCollection();
            // Runs after the inner control exists and copies its width to the wrapper.
            Width = m_wcInnerControl.Width;
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // The delegate reports an empty selection: a null Value, or an item whose id is
            // Guid.Empty.
            return this.TryValidateControl(a_controlValidationCtx, () => Value == null || GetDictionaryItemId() == Guid.Empty);
        }

        private Guid GetDictionaryItemId()
        {
            var complex = Value as IDataElement;
            // Value is either a bare Guid or a data element carrying its id under "Id" or
            // "ItemId".
            return complex == null ? (Guid)Value : (Guid)complex.Get(Definition.UseNewDataStructures ? "Id" : "ItemId");
        }
        
        #region Methods

        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string> { m_wcInnerControl.ClientID };
        }

        protected internal override void Save()
        {
            object oValue = FieldCurrentValue;
            
            // New structures store only the Guid under IdDataSource. Old structures load the full
            // dictionary element for the id and store it under DataSource; a null id stores null.
            if (Form.UseNewDataStructures)
            {
                Save(IdDataSource, oValue, ParentContainer);
            }
            else
            {
                var definition = oValue == null ? null : DictionaryHelper.LoadDictionaryElement((Guid)oValue);

                Save(DataSource, definition, ParentContainer);
            }
        }

        protected string PrepareDictionaryDataSource()
        {
            // Removes every parenthesised segment from the path relative to the context. Example:
            // "a(1).b(2)" loses "(1)" to give "a.b(2)", then loses "(2)" to give "a.b". A null or
            // empty path is returned unchanged.
            var strDataSource = DataAccess.GetDataSourceRelativeToContext(this, DataSource.DataSource, ParentContainer);
            
            if(string.IsNullOrEmpty(strDataSource)) return strDataSource;
            var start = strDataSource.IndexOf('(');

            while (start >= 0)
            {
                int end = strDataSource.IndexOf(')');
                if (end >= 0)
                {
                    strDataSource = strDataSource.Remove(start, end - start + 1);
                }

                start = strDataSource.IndexOf('(');
            }

            return strDataSource;
        }

        protected void GetDicDataSource(string strDataSource, out Guid dataSourceVersionId, out string dataSource)
        {
            if (Form.UseNewDataStructures)
            {
                // With new data structures, the version is the structure id annotated on the
                // parent resolver's target. The path runs from that target to the data source
                // target and is combined with the name of the target entity.
                var dataRecord = ((DataBoundControlDefinition) Definition).ParentResolver.Target.GetAnnotation<VTS2.Profiles.VBP.Data.AEdmxRec>();

                dataSourceVersionId = dataRecord.StructureId;

                var s = ((DataBoundControlDefinition) Definition).DataSource.Resolver.Target
                    .PathFrom(((DataBoundControlDefinition) Definition).ParentResolver.Target);

                var dsPath = s.ToString();

                dataSource = VtsPathWrapper.GetPathWithContext(dsPath,dataRecord.TargetEI.Name );

            }
            else
            {
                // With the old structures, the version is the id of the form's data source and the
                // given path is used unchanged.
                dataSourceVersionId = Form.DataSource.GetValue(this).Id;
                dataSource = strDataSource;
            }
        }

        protected virtual void FillListItems(Guid a_guid, bool a_bNotSavedElement)
        {
            // Does nothing
        }

        #endregion Methods
        #region Events handles 
        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var data = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(data, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
                {"AdditionalLackData", () => AdditionalLackData?.GetValue(this) },
                {"AdditionalText", () => AdditionalText?.GetValue(this) },
                {"SelectedView", () => SelectedView?.GetValue(this) },
                {"DicDisplayType", () => DicDisplayType.ToString() },
                {"DisplayAttributes", () => DisplayAttributes },
                {"TryLocalizeValues", () => TryLocalizeValues },
            });
            return data;
        }

        #endregion Events handles 

    }
}
