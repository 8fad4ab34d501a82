/*
 * Maps values between data records and workflow variables. GetInputParameters resolves the
 * workflow root record from a record and turns each non-technical, non-null field into a value
 * stored under the field's name. Fields marked as document references are wrapped in
 * DataElementInfo. ApplyOutputParameters writes every In-Out and Out variable back to the record
 * field with the same name, converted to that field's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Profiles.VBP.Base.Data;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.BusinessPlatform.Web.Workflow;

class WorkflowMappingHelper
{
    public static Dictionary<string, object> GetInputParameters(VtsPathWrapper a_pathToWflRoot, DataRecord a_record)
    {
        var retVal = new Dictionary<string, object>();

        // A missing path or resolver, like an unresolved root record below, gives an empty
        // dictionary instead of an error.
        if (a_pathToWflRoot?.InitialResolver == null)
            return retVal;

        var workflowRootRecord = a_record.ResolveRecord(a_pathToWflRoot.InitialResolver);
        if (workflowRootRecord == null)
            return retVal;

        foreach (var field in workflowRootRecord.RecordSpec.Fields.NonTechnical)
        {
            if (workflowRootRecord[field] == null)
                continue;

            object fieldValue;
            //Is the field is a reference to a document?
            if (field.GetAnnotation(typeof(AWorkflowStructure)) is AWorkflowStructure dbStructureAnno && Guid.TryParse(dbStructureAnno.Value, out var dbStructureId) && int.TryParse(workflowRootRecord[field].ToString(), out var docId))
            {
                fieldValue = new DataElementInfo(docId, dbStructureId);
            }
            else
            {
                fieldValue = field.Type.GetMetadataCompliantTypedObject(workflowRootRecord[field]);
            }

            retVal.Add(field.Name, fieldValue);
        }

        return retVal;
    }

    public static void ApplyOutputParameters(IStateRepresentation a_output, DataRecord a_record)
    {
        // Variables with In access are ignored, since only In-Out and Out values flow back.
        foreach (var variables in a_output.Data.Where(i => i.Key.Access is Access.InOut or Access.Out))
        {
            // Names are compared with ==, so the match is case-sensitive; variables with no
            // matching field are skipped.
            var field = a_record.RecordSpec.Fields.FirstOrDefault(f => f.Name == variables.Key.Name);
            if (field == null)
                continue;

            a_record[field.Name] = field.Type.GetVtsTypedObject(variables.Value);
        }
    }
}
