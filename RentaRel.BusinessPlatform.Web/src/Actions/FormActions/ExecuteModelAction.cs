/*
 * Runs a designer model either during data saving, when Save is set, or on direct execution, when
 * it is not, so each setting gives exactly one run. The form's UseNewDataStructures flag picks the
 * path. The old path hands the model id, before/after mappings, structure id, data element and
 * data-access facade to ModelDesignerElementExecutor. The new path resolves an input record from
 * the calling control's record, forces the output schema on it, runs the model directly on that
 * record and maps the results back in place.
 */
using RentaRel.archITekt.Core.Api.Algorithms.Selectors;
using RentaRel.BusinessPlatform.Application.Core.Extensions;
using RentaRel.BusinessPlatform.Common.ComponentFactory;
using RentaRel.BusinessPlatform.Common.DataAccess;
using RentaRel.BusinessPlatform.Common.DataAccess.DataElements;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.ModelDesignerPlugin;
using RentaRel.BusinessPlatform.ModelDesignerPlugin.ActionData.Form;
using RentaRel.BusinessPlatform.ModelDesignerPlugin.Helpers;
using RentaRel.Framework.Environment;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class ExecuteModelAction : FormAction<ExecuteModelActionData>
    {
        /// <summary>
        /// Runs the model as part of saving when the Save flag is set.
        /// </summary>
        protected override void OnDataSaving(object a_sender, DataSavingEventArgs a_e)
        {
            base.OnDataSaving(a_sender, a_e);
            if (!Data.Save)
            {
                return;
            }

            if (Context.Form.UseNewDataStructures)
            {
                ExecuteWithNewMappings();
            }
            else
            {
                ExecuteWithOldMappings();
            }
        }

        protected override void ExecuteAction()
        {
            // In Save mode the run is left to OnDataSaving, so direct execution does nothing.
            if (Data.Save)
            {
                return;
            }

            if (Context.Form.UseNewDataStructures)
            {
                ExecuteWithNewMappings();
            }
            else
            {
                ExecuteWithOldMappings();
            }
        }

        private void ExecuteWithOldMappings()
        {
            var dataElementContext = GetDataElementContext();
            // The cast requires the form's data access to be a DataAccessProxy; any other
            // implementation throws InvalidCastException.
            var dataAccess = ((DataAccessProxy)Context.Form.DataAccess).Facade;
            var dataElement = dataElementContext.DataElement;
            ModelDesignerElementExecutor.ExecuteModel(Data.ModelId.Id, Configuration, Data.MappingsBefore,
                Data.MappingsAfter, dataElementContext.StructureId,
                dataElement, dataAccess, Data.ModelDateTime.GetValueOrDefault(this, DateTimeApp.Now));
        }

        private void ExecuteWithNewMappings()
        {
            var rec = Context.CallingControl.DataAccess.Element as VTS2.Base.Data.DataRecord;
            // A control without a record or a missing input resolver ends the action silently,
            // with no model run.
            if (rec == null || Data.InputParametersRoot?.InitialResolver==null)
            {
                return;
            }

            var inputRec = rec.ResolveRecord(Data.InputParametersRoot.InitialResolver);

            if (inputRec == null)
            {
                return;
            }

            // When ModelDateTime has no value, the current application time is used, and the model
            // version valid at that date is selected.
            var versionSelector =
                        new DateVersionSelector(Data.ModelDateTime.GetValueOrDefault(this, DateTimeApp.Now));
            var mdExecutor =
                ModelerHelper.GetModelerFacadeInstance().CreateRunnable(Data.MappingSource.Id);

            // The schema is forced before execution so the record can hold the model's output
            // fields.
            inputRec.ForceSetSchema(Data.OutputStruct);

            // This path runs the model identified by MappingSource, not ModelId as the old path
            // does.
            mdExecutor.Execute(inputRec, Data.MappingSource.Id, versionSelector);

            //ta metoda przerzuca dane ze struktury modelula na dotnetową strukturę typed-formy/graphql
            DoMappings(Data.OutputMapInPlace, inputRec.Root,true);
        }
    }
}
