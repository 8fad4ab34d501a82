/*
 * Runs mapping collections either against a data-module element or against a workflow's input
 * variables. Each method builds a dictionary of data sources keyed by ElementDataSource, with the
 * target's own source registered first. Every MappingsExecutor runs in list order against the same
 * target, so later collections see changes made by earlier ones. Element mappings optionally save
 * and commit the element. Workflow input mappings return the workflow variables' resulting values
 * by name, for use as activation parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Workflow.Mappings;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Definition;

using MappingsMechanismBLL.Executor;
using MappingsMechanismBLL.Mappings;
using MappingsMechanismProviders.DataModule;

using AbstractDataAccess = MappingsMechanismBLL.DataAccess.AbstractDataAccess;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
    public static class MappingsExecutorHelper
    {
        #region Methods

        public static void ExecuteMappings
            (int a_elementId, VersionId a_dataStructVersion, MappingsCollectionList a_mappings,
             FormulaConfiguration a_configuration, bool a_saveChanges = false, WebMainForm from = null)
        {
            // A null or empty list returns before anything is loaded, so nothing is read or saved.
            if (a_mappings == null || a_mappings.Count == 0)
            {
                return;
            }
            var dataAccess = ObjectBuilder.GetInstance<IDataAccess>();
            var element = DmHelper.GetDataElement(a_dataStructVersion.Id, a_elementId, null);
            ExecuteMappings(dataAccess, element, a_dataStructVersion, a_mappings, a_configuration, from);
            // Without a_saveChanges the mapped values stay only on the loaded element, which this
            // overload does not return.
            if (a_saveChanges)
            {
                dataAccess.Save(element);
                dataAccess.Commit();
            }
        }
        public static void ExecuteMappings
            (IDataAccess a_dataAccess, IDataElement a_element, VersionId a_dataStructVersion, MappingsCollectionList a_mappings,
             FormulaConfiguration a_configuration, WebMainForm form = null)
        {
            if (a_mappings == null || a_mappings.Count == 0)
            {
                return;
            }
            var elementDataAccess =
                new DataModuleDataAccesss(a_dataStructVersion.Id, a_element, a_dataAccess);
            var dataAccesses = new Dictionary<string, AbstractDataAccess>();
            
            dataAccesses.Add(elementDataAccess.ElementDataSource, elementDataAccess);
            // The form's own data sources are added only when a form is passed. On a duplicate key
            // the first entry wins, so the element's source takes precedence.
            var fids = form?.Definition.DataSourceIds;
            if (fids != null)
            {
                foreach (var fid in fids)
                {
                    // Uses the facade of the form's DataAccessProxy when it has one, otherwise the
                    // facade of a new proxy.
                    var facade = (form.DataAccess as DataAccessProxy ?? new DataAccessProxy()).Facade;
                    // With UseNewDataStructures the form's element is reloaded by id under the
                    // given structure version; otherwise the form's in-memory element is used.
                    var elem = form.UseNewDataStructures ? DmHelper.GetDataElement(a_dataStructVersion.Id, form.DataElement.Id, null) : form.DataElement;
                    var ss = new DataModuleDataAccesss(fid, elem, facade);
                    if (!dataAccesses.ContainsKey(ss.ElementDataSource))
                        dataAccesses.Add(ss.ElementDataSource, ss);
                }
            }
            foreach (var mappingsCollection in a_mappings)
            {
                var mappingsExecutor = new MappingsExecutor(mappingsCollection);
                mappingsExecutor.Execute(elementDataAccess, dataAccesses, a_configuration);
            }
        }
        public static IDictionary<string, object> ExecuteWorkflowInputMappings
            (Guid a_workflowId, MappingsCollectionList a_mappings, FormulaConfiguration a_configuration)
        {
            // Guid.Empty with a null element makes the overload below skip registering any element
            // data source.
            return ExecuteWorkflowInputMappings(a_workflowId, Guid.Empty, null, a_mappings, a_configuration);
        }

        public static IDictionary<string, object> ExecuteWorkflowInputMappings
            (Guid a_workflowId, Guid a_structureId, IDataElement a_element, MappingsCollectionList a_mappings, FormulaConfiguration a_configuration)
        {
            var versionServer = ObjectBuilder.GetInstance<IVersionServerService>();
            // The mappings write into runtime values built from the signature's variables, and the
            // workflow name identifies the target data access.
            var workflowSignature = versionServer.GetValidContent<IWorkflowSignature>(a_workflowId);

            var workflowRuntimeValues = workflowSignature.Variables.ToRuntimeValuesVariablesAccessNameKeyDictionary();
            var workflowExternalMappingsDataAccess =
                new WorkflowExternalMappingsDataAccess(workflowSignature.Name, workflowRuntimeValues);
            var dataAccesses = new Dictionary<string, AbstractDataAccess>();
            // An element source is registered only for a real structure id, so element-based
            // mappings have a source only in that case.
            if (a_structureId != Guid.Empty)
            {
                var elementDataAccess =
                    new DataModuleDataAccesss(a_structureId, a_element, ObjectBuilder.GetInstance<IDataAccess>());
                dataAccesses.Add(elementDataAccess.ElementDataSource, elementDataAccess);
            }
            foreach (var mappingsCollection in a_mappings)
            {
                var mappingsExecutor = new MappingsExecutor(mappingsCollection);
                mappingsExecutor.Execute(workflowExternalMappingsDataAccess, dataAccesses, a_configuration);
            }
            // Keys are the variable names and values are whatever the mappings left in them.
            return workflowRuntimeValues.ToDictionary(e => e.Key.Name, e => e.Value);
        }


        #endregion
    }
}
