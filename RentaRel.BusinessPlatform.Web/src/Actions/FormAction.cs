/*
 * Runs a form-bound action. Execute first registers a dynamic confirmation if one is needed, then
 * checks rights and permission, then validates, runs mappings and may save the form before handing
 * off to the base execution and applying the configured refresh. The order of validation and
 * mappings depends on Data.MappingsMode and on whether the form uses new data structures. With new
 * structures, validation is split into a pre pass against the initial schema and a post pass
 * deferred to the form's AfterMerge event. Form save events go to overridable no-op handlers, and
 * element ids are resolved into the shared Context both before and after saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Scripting;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web.Breadcrumbs;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Resources;
using RentaRel.Framework.Mvc.Breadcrumbs;
using MappingsMechanismBLL;
using MappingsMechanismBLL.DataAccess;
using MappingsMechanismBLL.Mappings;
using MappingsMechanismProviders.DataModule;
using VTS2.Base.Expression;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Web.Actions.ActionManager;
using RentaRel.Framework.UserMessages;
using RentaRel.VersionServer;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Actions
{
    [PartNotDiscoverable]
    public class FormAction<T> : BaseWebAction<T, FormExecutionContext>, IActionValidation,
        IDynamicValueContext, IExpressionValueContext where T : FormActionData
    {
        /// <summary>
        /// Holds the latest validation outcome; ValidateMapAndSave reads it to skip AfterValidation
        /// mappings and, when not saving, to decide whether execution continues.
        /// </summary>
        protected bool IsAnyFailingError = false;
        /// <summary>
        /// Set after the first in-place mapping; later input mappings on this instance return the
        /// record unchanged, while calls with isOutputMapping true still run.
        /// </summary>
        protected internal bool _mappedAlready = false;

        public sealed override void Execute()
        {
            // Routes the form's validation and save events to the overridable handlers below while
            // the action runs.
            void SubscribeActionEvents()
            {
                Context.Form.DataValidationCompleted += OnDataValidationCompleted;
                Context.Form.DataSaving += OnDataSaving;
                Context.Form.DataSavingError += OnDataSavingError;
                Context.Form.DataSavingCanceled += OnDataSavingCanceled;
                Context.Form.DataSaved += OnDataSaved;
            }

            void UnsubscribeActionEvents()
            {
                Context.Form.DataValidationCompleted -= OnDataValidationCompleted;
                Context.Form.DataSaving -= OnDataSaving;
                Context.Form.DataSavingError -= OnDataSavingError;
                Context.Form.DataSavingCanceled -= OnDataSavingCanceled;
                Context.Form.DataSaved -= OnDataSaved;
            }

            OnPreExecute();
            // Ids are computed with the safe variant, so a data key that finds no element yields 0
            // here instead of throwing.
            FillFormulaConfiguration();
            SubscribeActionEvents();
            Context.FormElementId = GetFormElementId();
            Context.ElementId = GetProperElementIdSafe();

            // The confirmation is anchored to the calling control, or to the form viewer when no
            // control started the action; if one is registered, Execute returns without running
            // the action.
            var ctl = Context.CallingControl ?? (Control)Context.FormViewer;
            if (RegisterDynamicConfirmationIfNeeded(ctl))
            {
                return;
            }

            BreadcrumbExtensions.Breadcrumbs(Context.CurrentPage).AddFlags(BreadcrumbFlag.AddToFirstMenuItem);
            
            // Each gate below stops execution through OnExecutionCanceled, so subclasses see one
            // cancellation path for rights, permission and validation or save failure.
            if (!CheckRights())
            {
                OnExecutionCanceled();
                return;
            }

            if (!IsAllowed())
            {
                OnExecutionCanceled();
                return;
            }

            if (!ValidateMapAndSave())
            {
                OnExecutionCanceled();
                return;
            }

            // FullRefresh marks the form forced before base.Execute, whereas FormReload reloads
            // only after base execution and unsubscribing.
            if (Data.RefreshData == RefreshDataSourceType.FullRefresh)
            {
                Context.FormViewer.ActualForm.IsForced = true;
            }
            
            base.Execute();
            UnsubscribeActionEvents();

            if (Data.RefreshData == RefreshDataSourceType.FormReload)
            {
                Context.FormViewer.ReloadForm();
            }
        }

        /// <summary>
        /// Produces a one-line identification of the form client id, form version, resolved element
        /// id, action type display name and action id.
        /// </summary>
        protected override string GetAdditionalActionInfo()
            => string.Format(
                "ClientId: {0}; Form VersionId: {1}; SdmElementId: {2}; Action name: {3}; Action id: {4}",
                Context.Form.ClientID,
                Context.Form.FormVersion,
                Context.ElementId,
                Data.GetType().GetDisplayName(),
                Data.Id);

        /// <summary>
        /// Formula configuration always comes from the calling control; without one, reading it
        /// throws with the Lang.Web.BrakKontrolkiWolajacej message, which also affects legacy
        /// mappings that pass Configuration on.
        /// </summary>
        public override Framework.Formula.FormulaConfiguration Configuration
        {
            get
            {
                if (Context.CallingControl != null)
                    return Context.CallingControl.Configuration;
                throw new Exception(Lang.Web.BrakKontrolkiWolajacej);
            }
        }

        /// <summary>
        /// The five handlers are empty hooks for subclasses; they receive events only while
        /// subscribed in Execute.
        /// </summary>
        protected virtual void OnDataValidationCompleted(object a_sender, DataValidatedEventArgs a_e)
        {
        }

        protected virtual void OnDataSaving(object a_sender, DataSavingEventArgs a_e)
        {
        }

        protected virtual void OnDataSavingError(object a_sender, DataSavingErrorEventArgs a_e)
        {
        }

        protected virtual void OnDataSavingCanceled(object a_sender, DataSavingCanceledEventArgs a_e)
        {
        }

        protected virtual void OnDataSaved(object a_sender, DataSavedEventArgs a_e)
        {
        }

        /// <summary>
        ///     If the mapping is supposed to be executed before saving, this method is called only when
        ///     mapping execution did not end with failure.
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_e"></param>
        private void OnDataSavingMappingExecution(object a_sender, DataSavingEventArgs a_e)
        {
            ExecuteMappings();
        }

        /// <summary>
        /// Returns whether the action may continue: without Data.Save, true when no failing error
        /// was found; with Save, the result of Context.Form.Save. The steps run in this order: pre
        /// validation (new structures), BeforeValidation mappings, legacy validation,
        /// AfterValidation mappings, post validation, then save and id refresh.
        /// </summary>
        private bool ValidateMapAndSave()
        {
            if (Data.Save) BreadcrumbExtensions.Breadcrumbs(Context.CurrentPage).AddFlags(BreadcrumbFlag.AddToFirstMenuItem);

            // The earlier value is captured before the flag is set, so only the first action in a
            // request validates with events raised.
            var wasAnyActionHandled = Context.WasAnyActionHandled;
            Context.WasAnyActionHandled = true;
            if (Context.Form.Definition.UseNewDataStructures)
            {
                IsAnyFailingError = ValidateOnly(false, ValidateErrors, wasAnyActionHandled);
            }

            // BeforeValidation mappings run even if the pre validation pass found failing errors.
            if (Data.MappingsMode == MappingsExecutionMode.BeforeValidation)
            {
                ExecuteMappings();
            }

            if (!Context.Form.Definition.UseNewDataStructures)
            {
                var errors = Context.Form.Validate(Data, Data.ValidationType, Data.RequiedValidations,
                    a_useInitialStructure: false, a_callingControl: Context.CallingControl);

                IsAnyFailingError = errors.Any(x => x.IsFailing);
            }

            if (Data.MappingsMode == MappingsExecutionMode.AfterValidation)
            {
                if (Data.Save)
                {
                    // When saving, AfterValidation mappings are attached to the form's save
                    // pipeline instead of running here, and the handler is detached once Save
                    // returns.
                    Context.Form.DataSavingMappingExecution += OnDataSavingMappingExecution;
                }
                else
                if (!IsAnyFailingError)
                {
                    ExecuteMappings();
                }
            }

            if (Context.Form.Definition.UseNewDataStructures)
            {
                IsAnyFailingError |= ValidateOnly(true, ValidateErrors, wasAnyActionHandled);
            }

            // Without saving, the result is only the validation outcome; ids in Context stay as
            // computed at the start of Execute.
            if (!Data.Save) return !IsAnyFailingError;

            // The save result is stored on the form, so Saved becomes false after a failed save as
            // well.
            var saveSuccess = Context.Form.Save(Data);
            Context.Form.Saved = saveSuccess;

            //Need to replace element id here, after saving
            if (Context.DataElement != null)
            {
                BreadcrumbExtensions.Breadcrumbs(Context.CurrentPage).ReplaceElementId(Context.DataElement.Id);
            }
            if (Data.MappingsMode == MappingsExecutionMode.AfterValidation)
            {
                Context.Form.DataSavingMappingExecution -= OnDataSavingMappingExecution; //unsubscribe - this event raises more than ones...
            }

            // Ids are recomputed after saving with the throwing variant, so a misconfigured data
            // key raises LightActionManagerException here.
            Context.FormElementId = GetFormElementId();
            Context.ElementId = GetProperElementId();
            return saveSuccess;
        }

        /// <summary>
        /// The first action validates with events raised; later ones validate quietly.
        /// The form validates on its initial structures only in the pre-action pass.
        /// </summary>
        public virtual ControlErrorList ValidateErrors(bool a_isPostAction, bool a_wasAnyActionHandled)
        {
            if (!a_wasAnyActionHandled)
            {
                return Context.Form.Validate(Data, Data.ValidationType, Data.RequiedValidations,
                    a_useInitialStructure: a_isPostAction == false, a_callingControl: Context.CallingControl);
            } 
            
            return Context.Form.ValidateWithoutRaisingEvents(Data.ValidationType, Data.RequiedValidations,
                a_useInitialStructure: a_isPostAction == false, a_callingControl: Context.CallingControl);
        }

        /// <summary>
        /// Runs at most one of the two passes. For example, with MappingsMode AfterValidation the
        /// pre pass (a_isPostAction false) validates now and the post pass returns false at once.
        /// With BeforeValidation it is the reverse, so validation happens only after mapping.
        /// </summary>
        public virtual bool ValidateOnly(bool a_isPostAction, Func<bool, bool, ControlErrorList> a_valFun, bool a_wasAnyActionHandled)
        {
            if ((Data.MappingsMode == MappingsExecutionMode.BeforeValidation) != a_isPostAction)
            {
                return false;
            }

            if (a_isPostAction)
            {
                // The post pass only queues validation for the form's AfterMerge event and
                // discards its errors, so it always reports no failure to the caller.
                Context.Form.AfterMerge += (_, __) => a_valFun(a_isPostAction, a_wasAnyActionHandled);
                return false;
            }

            // The cast requires the form's DataAccess to be a DataElementProxy; the current record
            // spec is kept so the element can be switched to InitialSchemaExtended for validation
            // and then restored.
            var da = (DataElementProxy)Context.Form.DataAccess;
            var bkp = da.ElementDR.Root.RecordSpec;
            da.ElementDR.ForceSetSchema(Context.Form.Definition.InitialSchemaExtended, false);

            var toReturn = a_valFun(a_isPostAction, a_wasAnyActionHandled);

            if (!a_isPostAction)
            {
                // Puts the saved schema back on the root after validating against the initial
                // schema.
                da.ElementDR.Root.ForceSetSchema(bkp);
            }

            return toReturn.Any(x => x.IsFailing);
        }

        /// <summary>
        /// With new structures the in-place map runs on the custom data element, or else the
        /// calling control's element; if that element is not a DataRecord, the cast gives null and
        /// DoMappings does nothing.
        /// </summary>
        private void ExecuteMappings()
        {
            if (Context.Form.UseNewDataStructures)
            {
                DoMappings(Data.MapInPlace,
                    (Context.CustomDataElement ?? Context.CallingControl.DataAccess.Element) as DataRecord);
                return;
            }

            DoMappings(Data.Mappings);
        }

        /// <summary>
        /// Returns the input record untouched when the mapping or record is null, or when an input
        /// mapping has already run. Otherwise it marks the nearest data form above the calling
        /// control, evaluates the mapping, and installs the mapped record as that form's data
        /// proxy.
        /// </summary>
        protected virtual DataRecord DoMappings(VtsSchemaMapInPlace mapping, DataRecord record,
            bool isOutputMapping = false)
        {
            if (mapping is null || record is null) return record;
            if (_mappedAlready && !isOutputMapping) return record;
            

            var activeForm = Context.CallingControl.GetDataFormUp();

            // WasThereAnyAction is true exactly when the mapping does not keep the input schema.
            activeForm.WasThereAnyAction = !mapping.KeepInputSchema;

            var mapped = mapping.EvalData(Context, record);
            _mappedAlready = true;
            activeForm.SetDataProxy(mapped);
            return mapped;
        }

        /// <summary>
        /// Legacy path: builds one data access for the resolved element and structure, registers it
        /// under its ElementDataSource name, and runs each mapping collection in list order with a
        /// new executor sharing that access and Configuration.
        /// </summary>
        protected void DoMappings(MappingsCollectionList mappingsCollectionList)
        {
            if (mappingsCollectionList == null || mappingsCollectionList.Count == 0)
                return;

            var elementContext = GetDataElementContext();
            var realDataAccess =
                ((DataAccessProxy)Context.Form.DataAccess).Facade;
            var _dataAccess =
                new DataModuleDataAccesss(elementContext.StructureId, elementContext.DataElement, realDataAccess);

            var _dictionaryForDataAccess =
                new Dictionary<string, AbstractDataAccess>()
            {
                { _dataAccess.ElementDataSource, _dataAccess }
            };

            foreach (var item in mappingsCollectionList)
            {
                MappingsMechanismBLL.Executor.MappingsExecutor _executor = new MappingsMechanismBLL.Executor.MappingsExecutor(item);
                _executor.Execute(_dataAccess, _dictionaryForDataAccess, Configuration);
            }
        }

        /// <summary>
        /// Resolves the id without throwing. A DataKey with a non-empty source looks up the
        /// element, scoped to the calling control's parent container when that control is not the
        /// form, and gives 0 for a missing element or id 0. AbstractValue evaluates ElementId with
        /// this action as context. An empty DataKey source or any other mode falls back to the
        /// form's element id, which is null without data access or element.
        /// </summary>
        protected object GetProperElementIdSafe()
        {
            if (Data is ICustomIdActionData customIdActionData)
            {
                switch (customIdActionData.CustomIdMode)
                {
                    case CustomIdMode.DataKey:
                        if (!string.IsNullOrEmpty(customIdActionData.DataSource?.DataSource))
                        {
                            IDataAccessContext parentContainer = null;

                            if (Context.CallingControl != null && Context.CallingControl != Context.Form)
                            {
                                parentContainer = Context.CallingControl.ParentContainer;
                            }

                            var element = Context.Form.DataAccess.GetDescendant<IDataElement>(Context.Form, customIdActionData.DataSource, parentContainer);
                            
                            if (element == null || element.Id == 0)
                            {
                                return 0;
                            }
                            return element.Id;
                        }
                        break;
                    case CustomIdMode.AbstractValue:
                        return customIdActionData.ElementId.GetValue(this);
                }
            }
            return Context.Form.DataAccess?.Element?.Id;
        }

        /// <summary>
        /// Same resolution as GetProperElementIdSafe, except that a missing element or id 0 throws.
        /// Before the form's element is used as a fallback, a calling child control's
        /// ParentElementID is preferred unless it is -1.
        /// </summary>
        protected object GetProperElementId()
        {
            IDataAccessContext parentContainer = null;

            if (Data is ICustomIdActionData customIdActionData)
            {
                switch (customIdActionData.CustomIdMode)
                {
                    case CustomIdMode.DataKey:
                        if (!string.IsNullOrEmpty(customIdActionData.DataSource?.DataSource))
                        {
                            if (Context.CallingControl != null && Context.CallingControl != Context.Form)
                            {
                                parentContainer = Context.CallingControl.ParentContainer;
                            }

                            var element = Context.Form.DataAccess.GetDescendant<IDataElement>(Context.Form, customIdActionData.DataSource, parentContainer);

                            if (element == null)
                            {
                                throw new LightActionManagerException(Lang.Web.ZleStworzonaAkcjaKluczDanychPodKtorymZnajdujeSiePrzekazywanyIdentyfikatorJestNiewlasciwyNieMaPodNimElementu);
                            }

                            if (element.Id == 0)
                            {
                                throw new LightActionManagerException(Lang.Web.ZleStworzonaAkcjaKluczDanychPodKtorymZnajdujeSiePrzekazywanyIdentyfikatorJestNiewlasciwyElementKtorySiePodNimZnajdujeMaIdentyfikator0);
                            }

                            return element.Id;
                        }
                        break;
                    case CustomIdMode.AbstractValue:
                        return customIdActionData.ElementId.GetValue(this);
                }
            }
            if (Context.CallingControl != null && Context.CallingControl != Context.Form && Context.CallingControl.ParentContainer.ParentElementID != -1)
            {
                // SDM ID - gdy wywołanie z kontrolki dziecka
                return Context.CallingControl.ParentContainer.ParentElementID;
            }
            return Context.Form.DataAccess?.Element?.Id;
        }

        protected object GetFormElementId()
        {
            return Context.Form.DataAccess?.Element?.Id;
        }

        /// <summary>
        /// Left empty, so this action adds no formula configuration data of its own.
        /// </summary>
        protected override void FillFormulaConfiguration()
        {
        }

        /// <summary>
        /// A child control inside a sub form with a parent element uses that element and the
        /// version id of its RecordSpec. Otherwise the form's element is paired with the VersionId
        /// from the form's DataSource dynamic value, or Guid.Empty when none resolves.
        /// </summary>
        protected virtual DataElementContext GetDataElementContext()
        {
            IDataElement dataElement;
            Guid structureId;
            if (Context.CallingControl != null &&
                Context.CallingControl != Context.Form &&
                Context.CallingControl.ParentContainer.ParentElement != null &&
                Context.CallingControl.ParentSubForm != null)
            {
                dataElement = Context.CallingControl.ParentContainer.ParentElement;

                structureId = DmHelper.GetVersionId(dataElement.RecordSpec);
            }
            else
            {
                dataElement = Context.Form.DataAccess.Element;
                structureId = DynamicValue
                                .GetValueOrDefault<VersionId>(Context.Form.DataSource, this, null)?.Id
                              ?? Guid.Empty;
            }

            return new DataElementContext(
                structureId,
                dataElement
            );
        }

        /// <summary>
        /// Both expression callbacks delegate to the calling control and return null when there is
        /// no context or calling control.
        /// </summary>
        public ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            return Context?.CallingControl?.FillValueExpressionData(a_ve);
        }

        public ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve,
            ExpressionGroupRunner a_egr)
        {
            return Context?.CallingControl?.FillExpressionGroupRunnerData(a_ve, a_egr);
        }

        protected class DataElementContext
        {
            public DataElementContext(Guid structureId, IDataElement dataElement)
            {
                StructureId = structureId;
                DataElement = dataElement;
            }

            public Guid StructureId { get; }
            public IDataElement DataElement { get; }
            /// <summary>
            /// False when no structure id was resolved for the element.
            /// </summary>
            public bool IsPresent => StructureId != Guid.Empty;
        }
    }
}
