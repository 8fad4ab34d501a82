/*
 * Carries the state of an action triggered from a list: the list viewer, the current list's
 * version id, the parent id and the selected element ids. FillFormulaConfiguration publishes these
 * to formulas under fixed keys. When no viewer is attached, it loads the list definition from the
 * version server cache instead. ContextData packs the calling control, list id and selected rows
 * into a ContextInfo built on first read. Selected ids are converted to integers by GetId, which
 * accepts ints and numeric strings only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Mappings;
using RentaRel.Framework.Formula;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Web.Actions.ExecutionContext
{
	public class ListExecutionContext : WebExecutionContext
    {
        #region Consts
        /// <summary>
        /// Keys under which FillFormulaConfiguration stores values. SELECTED_ID is internal so
        /// other classes in the assembly can use the same key.
        /// </summary>
        private const string LIST_DEFINITION = "ListDefinition";
        private const string LIST = "List";
        internal const string SELECTED_ID = "SelectedId";
        private const string PARENT_ID = "ParentId";
        #endregion Consts

        protected object[] _selectedElements;
        private static readonly IDictionary<string, Func<object, object>> Sm_accessors = DynamicContext.PrepareAccessors<ListExecutionContext>();
        private ContextInfo m_contextInfo;

        public ListExecutionContext() { }

        public WebMainForm Form { get; set; }

        public Control CallingControl { get; set; }

        public ActionDataButton Button { get; set; }

        public List ListViewer { get; set; }

        public VersionId CurrentListGuid { get; set; }

        public object ParentId { get; set; }

        /// <summary>
        /// The first selected element, or null when the array is empty.
        /// </summary>
        public object ElementId => SelectedElements.FirstOrDefault();
        public object[] SelectedElements { get; set; }

        public int NumberOfElements { get; set; }

        #region DynamicContext members
        protected override Func<object, object> this[string propertyName] => Sm_accessors[propertyName];
        #endregion  DynamicContext members
        public override void FillFormulaConfiguration(FormulaConfiguration a_configuration)
        {
            // The viewer's definition wins. The cached load by CurrentListGuid is only tried
            // without a viewer, and a null result adds nothing.
            if (ListViewer != null)
                a_configuration.SetData(LIST_DEFINITION, ListViewer.ListDefinition);

            else if (CurrentListGuid != null)
            {
                var _listDefinition = ListDefinition.LoadFromVersionServerCache(CurrentListGuid);
                if (_listDefinition != null)
                    a_configuration.SetData(LIST_DEFINITION, _listDefinition);
            }

            if (ListViewer != null)
                a_configuration.SetData(LIST, ListViewer);

            // Stored as a string, so a selected id of 42 is published as "42".
            if (ElementId != null)
                a_configuration.SetData(SELECTED_ID, ElementId.ToString());

            if (ParentId != null)
                a_configuration.SetData(PARENT_ID, ParentId);

            // When the list has a parent structure, the parent record is loaded by ParentId and
            // stored with the structure's Id as its key.
            if (ListViewer != null && ParentId != null && ListViewer.ListDefinition.ParentStructure != null)
            {
                var _data = DmHelper.GetDataElement(ListViewer.ListDefinition.ParentStructure.Id, ParentId, null, false);
                a_configuration.SetData(ListViewer.ListDefinition.ParentStructure.Id, _data);
            }
        }
        public ContextInfo ContextData
        {
            get
            {
                // Built once and cached, so later changes to CallingControl or CurrentListGuid do
                // not reach the stored values.
                if (m_contextInfo == null)
                {
                    m_contextInfo = new ContextInfo()
                    {
                        Name = "Lists"
                    };

                    m_contextInfo.Data.Add("CallingControl", CallingControl);
                    m_contextInfo.Data.Add("CurrentListGuid", CurrentListGuid);
                    // GetSelectedRows is an iterator, so this stores an unevaluated sequence. Its
                    // ids are read and converted only when the sequence is enumerated, and a
                    // malformed id throws at that point.
                    m_contextInfo.Data.Add("SelectedElements", GetSelectedRows());
                }

                return m_contextInfo;
            }
        }
        private IEnumerable<int> GetSelectedRows()
        {
            // The check and the loop both use the SelectedElements property. Without a selection
            // it falls back to ElementId.
            if (SelectedElements != null && SelectedElements.Length > 0)
            {
                foreach (object _elementId in SelectedElements)
                    yield return GetId(_elementId);
            }
            else if (ElementId != null)
                yield return GetId(ElementId);
        }
        private int GetId(object a_elementId)
        {
            // Ints pass through and numeric strings are parsed, so "17" gives 17. Any other type,
            // such as a long or a Guid, and any non-numeric string throw
            // ArgumentOutOfRangeException.
            if (a_elementId is int)
                return (int)a_elementId;

            if (a_elementId is string _elementId && int.TryParse(_elementId, out int _result))
                return _result;

            throw new ArgumentOutOfRangeException(nameof(a_elementId), Resources.Lang.Web.BladPodczasOkreslaniaIdentyfikatoraElementuIdentyfikatorMaNiepoprawnyFormat);
        }
    }
}
