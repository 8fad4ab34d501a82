/*
 * Opens a form from a list action, optionally creating a new data element for it first. The form
 * version comes from a formula, and the input parameters are computed next. When the list has a
 * parent element and a structure version is set, that parent is recorded as the precedent element.
 * EstablishElementId creates, maps, links or saves and commits the new element, and returns -1
 * when creation is not configured. ActionHelper.NavigateToElement then receives the finished
 * navigation data.
 */
using System;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.DataModule.Properties;
using RentaRel.BusinessPlatform.Lists.FormulaManager;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework;


namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
    using Web = RentaRel.BusinessPlatform.Web.Resources.Lang.Web;

    public class AddElementAction : ListAction<AddElementActionData>
    {
        /// <summary>
        /// One selected row is required only with ForceElementSelection; otherwise the action runs
        /// with or without a selection.
        /// </summary>
        public override SelectionMode SupportedSelectionMode
        {
            get
            {
                if (Data.ForceElementSelection)
                {
                    return SelectionMode.Single;
                }

                return SelectionMode.SelectionIndependent;
            }
        }

        protected override void ExecuteAction()
        {
            if (Data.Form != null)
            {
                RentaRel.VersionServer.VersionId formId;
                try
                {
                    formId = Data.Form.GetValue(this);
                }
                catch (Exception ex)
                {
                    // A failing form formula is rethrown as a FormException with a localized
                    // message, and the original failure becomes the inner exception.
                    throw new FormException(Web.NieUdaloSieWyznaczycFormularzaNaPodstawieFormuly, ex);
                }

                FormNavigationData formNavigationData;

                try
                {
                    formNavigationData = new FormNavigationData
                                         {
                                             FormId = formId,
                                             Parameters = new InputParameters(Data.Parameters.CalculateParams(this, true)),
                                             FormOpenType = Data.FormOpenType
                                         };
                }
                catch (Exception ex)
                {
                    // Only a ListColumnVariableException wrapped as the inner exception is
                    // tolerated: the user sees its message plus a notice, and the form still
                    // opens, just without input parameters. Any other failure is rethrown
                    // unchanged.
                    var exceptionToBeHandled = ex.InnerException as ListColumnVariableException;
                    if (exceptionToBeHandled == null)
                        throw;
                    UserMessage.ShowError(exceptionToBeHandled.Message + " " + Web.ParametryNieZostalyWyliczone);
                    formNavigationData = new FormNavigationData
                                         {
                                             FormId = formId,
                                             FormOpenType = Data.FormOpenType
                                         };
                }

                

                if (Context.ParentId != null && !Data.DsVersion.IsNullOrEmptyOrDefault())
                {
                    // An integer parent ID of zero or less ends the action with a warning before
                    // EstablishElementId runs, so nothing is created or linked for that parent.
                    if (Context.ParentId is int && ((int)Context.ParentId) <= 0)
                    {
                        UserMessage.ShowWarning(Localization.ElementHasNotBeenSaved);
                        return;
                    }

                    formNavigationData.ElementId = EstablishElementId();
                    formNavigationData.PrecedentElementRelationPath = Data.PrecedentElementRelationPath;
                    formNavigationData.PrecedentElementId = GetId(Context.ParentId);
                    formNavigationData.PrecedentElementStructureVersion = Data.DsVersion.GetValue(this);
                }
                else
                {
                    formNavigationData.ElementId = EstablishElementId();
                }

                ActionHelper.NavigateToElement(formNavigationData, Data, Context, this);
            }
        }

        /// <summary>
        /// Returns -1 when CreateElement is off or no structure is set. Otherwise it creates an
        /// element of that structure, fills it through the mappings, and returns its ID after the
        /// commit.
        /// </summary>
        private int EstablishElementId()
        {
            if (!Data.CreateElement ||
                (Data.CreateElementStructure == null) ||
                Data.CreateElementStructure.IsNullOrEmpty())
            {
                return -1;
            }

            IDataAccess da = ObjectBuilder.GetInstance<IDataAccess>();
            var elementToAdd = DmHelper.CreateDataElement(Data.CreateElementStructure.GetValue(this).Id, null);
            // Mappings run before the element is linked or saved, so it already holds the mapped
            // values when stored.
            MappingsExecutorHelper.ExecuteMappings(da, elementToAdd, Data.GetMappingStructure().GetValue(this), Data.Mappings, this.Configuration);

            // Same parent test as in ExecuteAction: with a parent, the new element is linked to it
            // along PrecedentElementRelationPath instead of being saved directly. Commit below
            // runs in both cases.
            if (Context.ParentId != null && !Data.DsVersion.IsNullOrEmptyOrDefault())
            {
                var linkedElement = DmHelper.GetDataElement(Data.DsVersion.GetValue(this).Id, Context.ParentId);
                DmHelper.Link(elementToAdd, linkedElement, Data.PrecedentElementRelationPath);
            }
            else
            {
                da.Save(elementToAdd);
            }

            da.Commit();

            return elementToAdd.Id;
        }

        public override void ExecuteIfAsynchronousPage()
        {
            // On any reload other than a complete one, form open types that the asynchronous
            // container does not allow raise an exception naming the open type and the action.
            if (Context.ReloadKind != ReloadKinds.Complete)
            {
                if (!IsFormOpenTypeAllowedForAsynchronousContainer(Data.FormOpenType))
                {
                    throw new Exception(string.Format("Add element action with form open type {0} is not supported on asynchronous container. Action details: {1}",
                                                      Data.FormOpenType, GetAdditionalActionInfo()));
                }
            }
        }
    }
}
