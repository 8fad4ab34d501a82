/*
 * Gives form controls access to one DataRecord built by the form's initial mapping rather than
 * through a facade. LoadElement runs GetInitialMappingResult, which seeds a root record from the
 * request query string and the element id, evaluates the initial mapping and stamps the result
 * with the initial-mappings schema. MergeIfNeeded can later replace the record with the output of
 * the form definition's actions schema merger and records on the form that this happened. Reads
 * and writes go through the path wrapper's resolvers, choosing whichever one shares a prototype
 * with the current record, so no context rewriting is applied to paths.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Web;
using RentaRel.archITekt.Core.Configurations;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Guts.DescribedData;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.BusinessPlatform.DataModule.Exceptions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using Lang = RentaRel.BusinessPlatform.Forms.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.Framework.Formula.Features.Mapping;
using RentaRel.Framework;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Profiles.VBP;
using VTS2.Profiles.VBP.Data;

#endregion using statements

namespace RentaRel.BusinessPlatform.Forms.DataAccess
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class DataElementProxy : IDataProxy
    {
        /// <summary>
        /// The record is optional. Without one, SetValue and GetDescendant do nothing until
        /// LoadElement sets it.
        /// </summary>
        public DataElementProxy(WebPortlet a_webPortlet, DataRecord a_element = null)
        {
            Portlet = a_webPortlet;
            ElementDR = a_element;
        }

        private WebPortlet Portlet { get; }
        private Forms.ControlDefinitions.FormDefinition FormDefinition => Portlet.Form.Definition;

        public IDataElement Element => ElementDR;
        public DataRecord ElementDR { get; private set; }

        /// <summary>
        /// The flag lives on the portlet's form, not on this proxy, so it outlasts any replacement
        /// of ElementDR.
        /// </summary>
        internal bool IsElementMerged
        {
            get => Portlet.Form.IsElementMerged;
        }

        /// <summary>
        /// Runs the actions schema merger only while the form flag is unset. It is skipped when the
        /// form is already merged, when no record is loaded, or when no merger is defined.
        /// </summary>
        public void MergeIfNeeded()
        {
            if (IsElementMerged || ElementDR == null || FormDefinition?.ActionsSchemaMerger == null)
            {
                return;
            }
            // Before any action has run on the data form, the record is first forced to the
            // initial-mappings schema, so the merger receives it in that shape.
            if (!Portlet.GetDataFormUp().WasThereAnyAction)
            {
                ElementDR.ForceSetSchema(((RecordSpec)FormDefinition.InitialMappingsRecordSpec).Schema.RootRecord.FData);
            }
            // The merger returns a record that replaces ElementDR. The flag is set only after this
            // succeeds, so a failing merge leaves it unset.
            ElementDR = FormDefinition.ActionsSchemaMerger.EvalData(ElementDR);
            Portlet.Form.IsElementMerged = true;
        }

        public IRecordSpec DataStructure
        {
            // Null when no record is loaded.
            get { return ElementDR?.RecordSpec; }
        }

        public bool IsElementNew
        {
            // True for a loaded record whose Id is zero or negative.
            get { return Element != null && !(Element.Id > 0); }
        }

        #region Public Methods

        public string DebuggerDisplay => GetType()?.Name + " " + ElementDR;

        /// <summary>
        /// Turns on the static DataRecord.DebuggerHelpers switch, then builds the record from the
        /// initial mapping. A 'no data found' error becomes DataElementNotLoadedException with the
        /// id added; other errors pass through. For a new element (id zero or less) with a
        /// precedent that has a structure version, the precedent is fetched without a facade and
        /// linked by its relation path, or by an empty path.
        /// </summary>
        public void LoadElement(WebMainForm a_form, int a_elementId, DataElementInfo a_precedentElement, bool a_saveAuditInfo, string a_businessContext)
        {
            DataRecord.DebuggerHelpers = true;
            try
            {
                ElementDR = GetInitialMappingResult(a_form, a_elementId);
            }
            catch (DescribedException exc) when (exc.Error.Code == ErrorCodes.EdmxNoDataFound)
            {
                throw new DataElementNotLoadedException(exc.Message + ", Id=" + a_elementId, exc);
            }
            if (a_elementId <= 0 && a_precedentElement != null && a_precedentElement.StructureVersion != null)
            {
                IDataElement precedentDataElement = DmHelper.GetDataElement(a_precedentElement.StructureVersion.Id, a_precedentElement.ElementId, null, a_saveAuditInfo, a_businessContext);
                DmHelper.Link(this.Element, precedentDataElement, !string.IsNullOrEmpty(a_precedentElement.PrecedentElementRelationPath) ? a_precedentElement.PrecedentElementRelationPath : string.Empty);
            }
        }

        /// <summary>
        /// Writes a value through a resolved path. Nothing happens when the path is empty, when no
        /// record is loaded, when the target is not a field, or when the field's parent record is a
        /// dictionary.
        /// </summary>
        public void SetValue(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, object a_value, IDataAccessContext a_context)
        {
            if (string.IsNullOrEmpty(a_dataSource?.DataSource))
            {
                Framework.Log.Logger.LogTrace(Lang.Forms.NiePrzekazanoZrodlaDanychDlaOperacjiSETKontrolki0, a_callingControl.Name);
                return;
            }

            Framework.Log.Logger.LogTrace(Lang.Forms.OperacjaSETKontrolka0ZrodloDanych1, a_callingControl.Name, a_dataSource.DataSource);
            if (ElementDR == null)
            {
                return;
            }
            try
            {
                PathResolver usedResolver;
                // The initial resolver is preferred when the record shares a prototype with its
                // origin record; otherwise the after-mapping resolver is used. When neither
                // matches, the NotImplementedException thrown here is caught below and wrapped in
                // FormDataAccessException.
                if (a_dataSource.InitialResolver != null && ElementDR.TargetRecord.HasCommonProto(a_dataSource.InitialResolver.OriginRec.TargetRecord))
                {
                    usedResolver = a_dataSource.InitialResolver;
                }
                else if (ElementDR.TargetRecord.HasCommonProto(a_dataSource.Resolver.OriginRec.TargetRecord))
                {
                    usedResolver = a_dataSource.Resolver;
                }
                else
                {
                    throw new System.NotImplementedException();
                }
                if (!(usedResolver.Target is FieldSpecF target))
                {
                    return;
                }
                if (usedResolver.ParentRecord.IsDictionary)
                {
                    return;
                }
                // The incoming value is converted to the field's own type before it is stored.
                var value = target.Type.GetVtsTypedObject(a_value);
                ElementDR.ResolveSetField(usedResolver, null, value);
            }
            catch (EmptyPropertyInPathException)
            {
            }
            catch (Exception ex)
            {
                throw new FormDataAccessException(Lang.Forms.BladPrzyWykonywaniuOperacjiSETDlaKontrolki, a_dataSource.DataSource, a_callingControl, ex, a_value);
            }
        }

        /// <summary>
        /// Reads a field value, a single record or a record list at the wrapper's path, cast with
        /// as, so a mismatched T gives null. Resolvers are tried in the reverse order from
        /// SetValue: the after-mapping resolver comes first, and a missing initial resolver gives
        /// null instead of an error.
        /// </summary>
        public T GetDescendant<T>(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, IDataAccessContext a_context) where T : class
        {
            var isIDataComplex = typeof(IDataComplex).IsAssignableFrom(typeof(T));
            if (string.IsNullOrEmpty(a_dataSource?.DataSource))
            {
                Framework.Log.Logger.LogTrace(isIDataComplex ? Lang.Forms.NiePodanoSciezkiDlaPobraniaElementuDanychKontrolka0 : Lang.Forms.NiePodanoSciezkiDlaPobraniaWartosciPolaKontrolka0, a_callingControl.Name);
                return null;
            }

            Framework.Log.Logger.LogTrace(isIDataComplex ? Lang.Forms.PobieranieElementuDanychKontrolka0Sciezka1 : Lang.Forms.PobieranieWartosciPolaKontrolka0Sciezka1, a_callingControl.Name, a_dataSource.DataSource);
            if (ElementDR == null)
            {
                return null;
            }
            try
            {
                PathResolver usedResolver;
                if (ElementDR.TargetRecord.HasCommonProto(a_dataSource.Resolver?.OriginRec?.TargetRecord))
                {
                    usedResolver = a_dataSource.Resolver;
                }
                else if (a_dataSource.InitialResolver == null)
                {
                    return null;
                }
                else if (ElementDR.TargetRecord.HasCommonProto(a_dataSource.InitialResolver?.OriginRec?.TargetRecord))
                {
                    usedResolver = a_dataSource.InitialResolver;
                }
                else
                {
                    throw new NotImplementedException(string.Format("ElementDR.TargetRecord ({0}) is neither initialResolver ({1}) nor after-mapping resolver({2})",
                        this.ElementDR.TargetRecord,
                        a_dataSource.InitialResolver?.OriginRec?.TargetRecord,
                        a_dataSource.Resolver?.OriginRec?.TargetRecord
                    ));
                }
                // A path ending in a field returns that field's value; a single-record path
                // returns that record.
                if (usedResolver.TargetField != null)
                {
                    return ElementDR.ResolveField(usedResolver, null) as T;
                }
                if (!usedResolver.IsMultiple)
                {
                    return ElementDR.ResolveRecord(usedResolver) as T;
                }
                // Multiple-record paths return a RecIDataList. When the path resolves to no
                // records, the list gets no parent if the path has more than one multiple step or
                // if its parent path is itself multiple. Otherwise its parent is the single record
                // one step up.
                var records = ElementDR.ResolveRecords(usedResolver);
                if (records.IsEmpty())
                {
                    if (usedResolver.CountMultiple > 1)
                    {
                        return new RecIDataList(null, usedResolver.TargetRec) as T;
                    }
                    var pathParent = usedResolver.TrimEnd(1);
                    if (pathParent.IsMultiple)
                    {
                        return new RecIDataList(null, usedResolver.TargetRec) as T;
                    }
                    return new RecIDataList(this.ElementDR.ResolveRecord(pathParent), usedResolver.TargetRec) as T;
                }
                // A non-empty result must share one parent record, otherwise the
                // NotImplementedException is wrapped below. The list is built over that parent and
                // the first record's spec.
                if (!(records.All(r => r.Parent == records[0].Parent)))
                {
                    throw new NotImplementedException();
                }
                return new RecIDataList(records[0].Parent, records[0].RecordSpec) as T;
            }
            catch (EmptyPropertyInPathException)
            {
                return null;
            }
            catch (Exception ex)
            {
                throw new FormDataAccessException(isIDataComplex ? Lang.Forms.BladPrzyPobieraniuElementuDanychPodWskazanaSciezka : Lang.Forms.BladPrzyPobieraniuWartosciPolaPodWskazanaSciezka, a_dataSource?.DataSource, a_callingControl, ex);
            }
        }

        public T GetAssociatedSchemaObject<T>(IDataBoundControl a_callingControl, IDataAccessContext a_context) where T : ISchemaObject
        {
            // Uses the control's path as it stands, with no context applied. It requires a loaded
            // record and throws when the object found is not a T or is null.
            var schemaObject = DataStructure.GetStructObject(a_callingControl.DataSource.DataSource);
            T returnedObject;
            if (schemaObject is T)
            {
                returnedObject = (T)schemaObject;
            }
            else
            {
                throw new Exception(string.Format(Lang.Forms.NieUdaloSiePobracTEntityTypeDlaPodanejStrukturyDanych0, a_callingControl.DataSource));
            }

            return returnedObject;
        }

        #region DataSource

        /// <summary>
        /// Paths are returned unchanged; the control and context arguments are ignored.
        /// </summary>
        public string GetDataSourceRelativeToContext(IBaseControl _, string a_dataSource, IDataAccessContext __)
        {
            return a_dataSource;
        }

        public VtsPathWrapper GetDataSourceRelativeToContext(IBaseControl _, VtsPathWrapper a_dataSource, IDataAccessContext __)
        {
            return a_dataSource;
        }

        #endregion DataSource

        #endregion Public Methods

        /// <summary>
        /// Expects a DataRecord; any other IDataElement throws InvalidCastException before removal.
        /// </summary>
        public void DeleteElement(IDataElement a_elementToRemove)
        {
            ((DataRecord)a_elementToRemove).Remove();
        }

        public void SaveElement()
        {
            // Requires a loaded record; saves it and reads back its keys.
            ElementDR.SaveAndReadKeys();
        }

        public void ApplyTreeChanges2Da()
        {
            ElementDR.ApplyTreeChanges2Da();
        }
        /// <summary>
        /// Reloads the data context, then rereads the record's lazily loaded subtree if a record is
        /// loaded. The form argument is not used.
        /// </summary>
        public void Refresh(IMainForm a_form)
        {
            DataModule.DataAccess.Impl.DataAccessExtensions.ReloadDataContext();
            ElementDR?.ReReadLazySubtree();
        }

        /// <summary>
        /// Needs a current HTTP request, since it reads HttpContext.Current.
        /// </summary>
        private DataRecord GetInitialMappingResult(WebMainForm form, long elementId)
        {
            // Starts from the simplest data of the declared structure's root record.
            var rootData = form.DeclaredDataStructure.WrappedSchemaSpec.RootRecord.FData.CreateSimplestData(false, true, false);
            var qs = HttpContext.Current.Request.QueryString;
            // Each query-string key that names a root field is converted to that field's type and
            // stored. Unknown keys are skipped, and a value that fails to convert is only traced.
            foreach (var key in qs.AllKeys)
            {
                var fs = rootData.RecordSpec.Fields[key];
                if (fs == null)
                {
                    continue;
                }
                try
                {
                    var stringValue = qs[key];
                    rootData[fs] = fs.Type.GetVtsTypedObject(stringValue);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Cannot set initial structure field '" + key + "' - " + ex.Message);
                }
            }

            // Set after the query string, so the element id overrides any 'Id' parameter. For
            // example, ?Id=5 with elementId 0 leaves Id as 0.
            var fsi = rootData.RecordSpec.Fields["Id"];
            if (fsi != null)
            {
                rootData[fsi] = fsi.Type.GetVtsTypedObject(elementId);
            }
            // The form's DynamicContext must be an IFormsMappingThreadData or the cast throws. The
            // mapped result, which can be null, is given the initial-mappings schema, the same
            // schema MergeIfNeeded forces.
            var data = form.InitialMapping.EvalData((IFormsMappingThreadData)form.DynamicContext, rootData);
            data?.ForceSetSchema(((RecordSpec)FormDefinition.InitialMappingsRecordSpec).Schema.RootRecord.FData);

            return data;
        }
    }
}
