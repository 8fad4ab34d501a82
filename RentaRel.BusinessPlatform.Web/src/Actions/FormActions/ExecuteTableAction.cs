/*
 * Runs a designer table either during data saving, when Save is set, or on direct execution, when
 * it is not, and picks the old or new path by the form's UseNewDataStructures flag. The old path
 * matches the model action but passes TableId. The new path does not run on the form record
 * itself. It creates the model's own data structure, copies the form record's child records into
 * it with MapRecordImpl, executes, copies the resulting groups back into the record's children
 * with FillChildren/FillRec, and finally applies the in-place output mappings. GetValue and
 * SetValue convert field values for five .NET types (string, decimal, DateTime, Guid, bool); any
 * other type throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RentaRel.archITekt.Core.Api.Algorithms;
using RentaRel.archITekt.Core.Api.Algorithms.Selectors;
using RentaRel.archITekt.Core.Api.Shared.DataTypes;
using RentaRel.BusinessPlatform.Application.Contracts;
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
using RentaRel.Framework;
using RentaRel.Framework.Environment;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data.Types;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class ExecuteTableAction : FormAction<ExecuteTableActionData>
    {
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
            // The cast requires the form's data access to be a DataAccessProxy.
            var dataAccess = ((DataAccessProxy)Context.Form.DataAccess).Facade;
            var dataElement = dataElementContext.DataElement;
            ModelDesignerElementExecutor.ExecuteModel(Data.TableId.Id, Configuration, Data.MappingsBefore,
                Data.MappingsAfter, dataElementContext.StructureId,
                dataElement, dataAccess, Data.ModelDateTime.GetValueOrDefault(this,DateTimeApp.Now));
        }

        private void ExecuteWithNewMappings()
        {
            var rec = Context.CallingControl.DataAccess.Element as VTS2.Base.Data.DataRecord;
            // No record or no input resolver ends the action silently.
            if (rec == null || Data.InputParametersRoot?.InitialResolver==null)
            {
                return;
            }

            var inputRec = rec.ResolveRecord(Data.InputParametersRoot.InitialResolver);

            if (inputRec == null)
            {
                return;
            }

            
            // When ModelDateTime has no value, the current application time is used; the same
            // selector is used to create the structure and to execute, so both use one version.
            var versionSelector =
                        new DateVersionSelector(Data.ModelDateTime.GetValueOrDefault(this, DateTimeApp.Now));
            var mdExecutor =
                ModelerHelper.GetModelerFacadeInstance().CreateRunnable(Data.MappingSource.Id);

            // The output schema must be set before the children are filled back, since
            // FillChildren walks this record's RecordSpec.
            inputRec.ForceSetSchema(Data.OutputStruct);

            var structure = mdExecutor.CreateDataStructure(Data.MappingSource.Id, versionSelector);
            //wypełniam strukturę modelu danymi z formy
            MapRecordImpl(structure,inputRec);
            //wykonuję moduł
            mdExecutor.Execute(structure, versionSelector);
            
            // Only child records receive results; top-level fields of inputRec are not read back,
            // just as MapRecordImpl does not write them.
            FillChildren(structure,inputRec);
         
            //ta metoda przerzuca dane ze struktury modelula na dotnetową strukturę typed-formy/graphql
            DoMappings(Data.OutputMapInPlace, inputRec.Root,true);
           
        }

        /// <summary>
        /// Reads one field from a data group, by a_fieldName when given and otherwise by the
        /// field's own name, choosing the typed getter from the field's .NET type.
        /// </summary>
        private static object GetValue(IMdDataGroup dataGroup, FieldSpecF a_field, string a_fieldName = null)
        {
            object value;
            string fieldName = a_fieldName ?? a_field.Name;
            Vts2Type type = a_field.Type;
            if (type.DotNetType == typeof(string))
            {
                value = dataGroup.GetStringValue(fieldName);
            }
            else if (type.DotNetType == typeof(decimal))
            {
                value = dataGroup.GetDecimalValue(fieldName);
                // Without a decimal value the string form is parsed: first invariant with no
                // thousands separators, then with the current culture. For example, "12.5" parses
                // invariantly to 12.5; "12,5" fails invariantly and, under a culture with a comma
                // decimal separator, gives 12.5. If both fail, the value stays null.
                if (value == null)
                {
                    var strVal=dataGroup.GetStringValue(fieldName);
                    if (Decimal.TryParse(strVal,NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture,out var lVal))
                    {
                        value = lVal;
                    }else if (Decimal.TryParse(strVal,NumberStyles.Number, CultureInfo.CurrentCulture,out lVal))
                    {
                        value = lVal;
                    }
                }
            }
            else if (type.DotNetType == typeof(DateTime))
            {
                value = dataGroup.GetDateValue(fieldName);
            }
            else if (type.DotNetType == typeof(Guid))
            {
                value = dataGroup.GetGuidValue(fieldName);
            }
            else if (type.DotNetType == typeof(bool))
            {
                value = dataGroup.GetBooleanValue(fieldName);
            }
            else
            {
                // An unsupported field type aborts the whole copy-back, not just this field.
                throw new NotImplementedException("ModelDesignerBlock_CreateNewDataRecordImpl_Pole__0__nie_obsługiwanego_typu__1_");
            }
            return value;
        }


        /// <summary>
        /// Copies every non-error field of the group into the record via SetParsing, then recurses
        /// into the record's child specs.
        /// </summary>
        private static void FillRec(IMdDataGroup dataGroup, VTS2.Base.Data.DataRecord rec)
        {
            foreach (var field in rec.RecordSpec.Fields.NonErrorBso)
            {
                var data = GetValue(dataGroup, field);
                rec.SetParsing(field, data);
            }
            FillChildren(dataGroup, rec);
        }

        /// <summary>
        /// For a multiple child spec, one new child record is appended per group, without removing
        /// rows already present. For a single spec, the first existing child is reused or one is
        /// appended. A missing group or group list leaves that child untouched.
        /// </summary>
        private static void FillChildren(IMdDataStructure dataGroup, VTS2.Base.Data.DataRecord rec)
        {
            foreach (var childRs in rec.RecordSpec.ChildRecords.NonErrorBso)
            {
                if (childRs.Multiple)
                {
                    var dataGroups = dataGroup.GetDataGroups(childRs.Name);
                    if (dataGroups != null)
                    {
                        foreach (var dg in dataGroups)
                        {
                            FillRec(dg, rec.AppendChild(new VTS2.Base.Data.DataRecord(childRs)));
                        }
                    }
                }
                else
                {
                    var group = dataGroup.GetDataGroup(childRs.Name);
                    if (group != null)
                    {
                        //IDS_WARNING: Nie sprawdzam, czy dany wiersz już istnieje, tylko nadpisuję go.
                        FillRec(group,rec.FirstChildAt(childRs.Idx) ?? rec.AppendChild(new VTS2.Base.Data.DataRecord(childRs)));
                    }
                }
            }

        }

        /// <summary>
        /// Copies a form record into the model structure. Top-level fields are skipped and only
        /// child records are mapped; below the top, every non-null non-technical field is set. For
        /// each child spec only the first child row is taken, so further rows of a multiple spec
        /// are not copied. A spec with no child row is skipped.
        /// </summary>
        private static void MapRecordImpl(IMdDataStructure a_target, VTS2.Base.Data.DataRecord a_src,bool a_topLevel=true)
        {
            RecordSpecF rs = a_src.RecordSpec;
            if (a_topLevel==false)
            {
                foreach (var field in rs.Fields.NonTechnical)
                {
                    var data = a_src[field];
                    if (data!=null)
                    {
                        // Below the top level, a_target always comes from AddChildGroup, which
                        // returns IMdDataGroup, so this cast holds.
                        SetValue((IMdDataGroup)a_target, field, field.Name, data);    
                    }
                   
                }
            }
            foreach (var childRs in rs.ChildRecords.NonTechnical)
            {
                var childRec = a_src.FirstChildAt(childRs.Idx);
                if (childRec==null)
                {
                    continue;
                }
                var childData = AddChildGroup(a_target,a_topLevel,childRs);
                if (childData != null)
                {
                    MapRecordImpl(childData,childRec,false);
                }
            }
        }

        /// <summary>
        /// Unboxes o to the field's .NET type; unboxing does not convert, so the stored object must
        /// already be exactly that type.
        /// </summary>
        private static void SetValue(IMdDataGroup dataGroup, FieldSpecF field, string aStructFieldName, object o)
        {
            if (field.Type.DotNetType == typeof(string))
            {
                dataGroup.SetValue(aStructFieldName, (string)o);
            }
            else if (field.Type.DotNetType == typeof(decimal))
            {
                dataGroup.SetValue(aStructFieldName, (decimal)o);
            }
            else if (field.Type.DotNetType == typeof(DateTime))
            {
                dataGroup.SetValue(aStructFieldName, (DateTime)o);
            }
            else if (field.Type.DotNetType == typeof(Guid))
            {
                dataGroup.SetValue(aStructFieldName, (Guid)o);
            }
            else if (field.Type.DotNetType == typeof(bool))
            {
                dataGroup.SetValue(aStructFieldName, (bool)o);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// A multiple spec gets a fresh instance that is added to the parent's list; a single spec
        /// reuses the existing group. If none is available, the top level returns null so the
        /// caller skips that child, while deeper levels throw.
        /// </summary>
        private static IMdDataGroup AddChildGroup(IMdDataStructure a_target,bool a_topLevel,RecordSpecF childRs)
        {
            var childData = childRs.Multiple ? a_target.CreateNewInstance(childRs.Name) : a_target.GetDataGroup(childRs.Name);
            if (childData == null)
            {
                if (a_topLevel)
                {
                    return null;
                }
                else
                {
                    throw new Exception("ModelDesignerBlock_GroupMissing");
                }
            }
            if (childRs.Multiple)
            {
                a_target.AddDataGroupToList(childRs.Name,childData);
            }
            return childData;
        }
    }
}
