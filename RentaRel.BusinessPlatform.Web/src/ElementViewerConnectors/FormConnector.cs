/*
 * Connects a FormViewer to the navigation control that hosts it. ConnectElement stores both, makes
 * the connector the viewer's dynamic context provider and subscribes to the viewer's events, so it
 * must run before any handler or NavigationData is used. Dynamic handlers raised by the viewer are
 * wrapped in FormExecutionContext or ListExecutionContext objects and invoked; the list parent id
 * comes from GetListParentId. Validation, save and relation events become messages through
 * IFormMessagePresenter. Form switches and saves write the form version, element id and mode back
 * into the navigator's navigation data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework;
using System.Web.UI;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Web.Actions;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
using RentaRel.BusinessPlatform.Core;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.Web.ElementViewerConnectors
{
  [ApplicationServiceExport]
  [PlatformServiceMetadata(PlatformElementType.Web, typeof(IElementViewerConnector<FormViewer, FormNavigationData>))]
  public class FormConnector : IElementViewerConnector<FormViewer, FormNavigationData>, IMessageContainer, IDynamicContextProvider
  {
    #region Private

    /// <summary>
    /// Both fields are set only by ConnectElement, and every handler dereferences them.
    /// </summary>
    private FormViewer m_viewer;
    private UCBaseControl m_navigator;

    #endregion

    #region Public methode and properties

    /// <summary>
    /// Static readonly, so the resource text is read once, when the type is first used, and reused
    /// afterwards.
    /// </summary>
    private static readonly string FORM_UNSAVED_MESSAGE = Resources.Lang.Web.DaneNieZostalyPrawidlowoZapisaneUzupelnijDane;

    /// <summary>
    /// Resolves the navigator's DispInfo: FormNavigationData is returned as is, and for
    /// WorkflowNavigationData its CurrentFormInformation is returned. Anything else yields null,
    /// and the handlers that assign through this property then fail.
    /// </summary>
    public FormNavigationData NavigationData
    {
      get
      {
        if (((IBaseNavigationControl)m_navigator).DispInfo is FormNavigationData)
          return ((IBaseNavigationControl)m_navigator).DispInfo as FormNavigationData;
        else if (
            ((IBaseNavigationControl)m_navigator).DispInfo is WorkflowNavigationData)
          return (((IBaseNavigationControl)m_navigator).DispInfo as WorkflowNavigationData).CurrentFormInformation;
        else
          return null;
      }
    }

    public void ConnectElement(FormViewer a_formViewer, UCBaseControl a_navigationControl, FormNavigationData a_displayInfo)
    {
      m_viewer = a_formViewer;
      // Lets the viewer call GetContext to obtain list execution contexts.
      m_viewer.ContextProvider = this;
      m_navigator = a_navigationControl;

      // Each event maps to one handler below; connecting the same viewer twice would subscribe
      // every handler twice.
      a_formViewer.DataValidationCompleted += DisplayDataValidationCompleted;
      a_formViewer.DataSaved += a_formViewer_DataSaved;
      a_formViewer.DataSavingError += a_formViewer_DataSavingError;
      a_formViewer.RelationElementChanged += a_formViewer_RelationElementChanged;
      a_formViewer.RelationElementDeleted += a_formViewer_RelationElementDeleted;
      a_formViewer.FormDynamicHandler += HandleFormDynamicHandler;
      a_formViewer.FormSwitched += m_dfDisplay_FormSwitched;
      a_formViewer.ListDynamicHandler += HandleListDynamicHandler;
      a_formViewer.ListPreRenderStart += FormViewerOnListPreRenderStart;
      a_formViewer.ListResetEnd += FormViewerOnListResetEnd;
      a_formViewer.ListResetStart += FormViewerOnListResetStart;
    }

    /// <summary>
    /// Runs the list definition's ResetStart hook; callers that are not List controls are ignored.
    /// </summary>
    private void FormViewerOnListResetStart(object a_sender, ActionDataEventArgs a_actionDataEventArgs)
    {
      var l_list = a_actionDataEventArgs.CallingControl as List;

      if (l_list == null)
      {
        return;
      }

      var resetStart = l_list.ListDefinition.ResetStart;

      // The hook runs only when it is defined and not empty.
      if (resetStart != null && !resetStart.IsNullOrEmpty())
      {
        resetStart.Invoke(PrepareContext(a_sender, l_list));
      }
    }

    private void FormViewerOnListPreRenderStart(object a_sender, ActionDataEventArgs a_actionDataEventArgs)
    {
      var l_list = a_actionDataEventArgs.CallingControl as List;

      if (l_list == null)
      {
        return;
      }

      var l_listPreRenderStart = l_list.ListDefinition.ListPreRenderStart;

      if (l_listPreRenderStart != null && !l_listPreRenderStart.IsNullOrEmpty())
      {
        l_listPreRenderStart.Invoke(PrepareContext(a_sender, l_list));
      }
    }

    private void FormViewerOnListResetEnd(object a_sender, ActionDataEventArgs a_actionDataEventArgs)
    {
      var l_list = a_actionDataEventArgs.CallingControl as List;

      if (l_list == null)
      {
        return;
      }

      var resetEnd = l_list.ListDefinition.ResetEnd;

      if (resetEnd != null && !resetEnd.IsNullOrEmpty())
      {
        resetEnd.Invoke(PrepareContext(a_sender, l_list));
      }
    }

    /// <summary>
    /// CurrentPage is taken from the list control's own Page here, while HandleListDynamicHandler
    /// uses the viewer's Page.
    /// </summary>
    private ListExecutionContext PrepareContext(object a_sender, List a_listContol)
    {
      return new ListExecutionContext()
      {
        Sender = a_sender,
        CallingControl = a_listContol,
        CurrentListGuid = a_listContol.ListId,
        CurrentPage = a_listContol.Page,
        ParentId = GetListParentId(a_listContol),
        ListViewer = a_listContol,
        NavigationControl = m_navigator,        
        SelectedElements = a_listContol.SelectedElements,
        NumberOfElements = a_listContol.NumberOfElements,
        Form = m_viewer.ActualForm
      };
    }

    private void HandleFormDynamicHandler(object a_sender, ActionDataEventArgs a_e)
    {
      // In prototyping mode, an event that carries no data does not run the handler.
      if (m_viewer.ActualForm.Definition.PrototypingMode && a_e.Data == null)
      {
        return;
      }
      
      DynamicHandler handler = a_e.Handler;

      var formExecutionContext = new FormExecutionContext()
      {
        Sender = a_sender,
        CurrentPage = m_viewer.Page,
        Form = m_viewer.ActualForm,
        NavigationControl = m_navigator
      };

      // Both ids receive the same value, which is null when the form has no DataAccess or no
      // loaded element.
      formExecutionContext.ElementId = m_viewer.ActualForm.DataAccess?.Element?.Id;
      formExecutionContext.FormElementId = m_viewer.ActualForm.DataAccess?.Element?.Id;

      formExecutionContext.Button = a_e.Button;
      // With no calling control (or one outside the form's controls), the form itself is reported as the caller.
      formExecutionContext.CallingControl = a_e.CallingControl as WebBaseControl ?? m_viewer.ActualForm;

      // Only an ActionDynamicHandler carries a reload kind; any other handler gets the enum
      // default.
      formExecutionContext.ReloadKind = a_e.Handler is ActionDynamicHandler ? (a_e.Handler as ActionDynamicHandler).ReloadKind : default(ReloadKinds);

      handler.Invoke(formExecutionContext);
    }
    
    /// <summary>
    /// Builds a ListExecutionContext from the calling control and invokes the event's handler with
    /// it.
    /// </summary>
    private void HandleListDynamicHandler(object a_sender, ActionDataEventArgs a_e)
    {
      List l_list = a_e.CallingControl as List;

      if (l_list != null)
      {
        a_e.Handler.Invoke(new ListExecutionContext()
        {
          Sender = a_sender,
          CallingControl = l_list,
          Button = a_e.Button,
          CurrentListGuid = l_list.ListId,
          CurrentPage = m_viewer.Page,
          ParentId = GetListParentId(l_list),
          ListViewer = l_list,
          NavigationControl = m_navigator,          
          SelectedElements = l_list.SelectedElements,
          NumberOfElements = l_list.NumberOfElements,
          Form = m_viewer.ActualForm,
          ReloadKind = a_e.Handler is ActionDynamicHandler ? (a_e.Handler as ActionDynamicHandler).ReloadKind : default(ReloadKinds)
        });
      }

      // This check runs independently of the List branch, so a caller that is neither a List nor a
      // WebTreeView gets no invocation.
      WebTreeView l_tree = a_e.CallingControl as WebTreeView;

      if (l_tree != null)
      {
        // A tree has no list viewer; its selection is its selected row indexes, and
        // NumberOfElements is fixed at 1.
        a_e.Handler.Invoke(new ListExecutionContext()
        {
          CallingControl = l_tree,
          CurrentListGuid = l_tree.ActionListId,
          CurrentPage = m_viewer.Page,
          ParentId = GetListParentId(l_tree),
          ListViewer = null,
          NavigationControl = m_navigator,
          SelectedElements = l_tree.SelectedRowIndexes,
          NumberOfElements = 1,
          Sender = a_sender,
          Form = m_viewer.ActualForm,
          ReloadKind = a_e.Handler is ActionDynamicHandler ? (a_e.Handler as ActionDynamicHandler).ReloadKind : default(ReloadKinds)
        });
      }
    }

    /// <summary>
    /// Copies the newly shown form's version, element to load and display mode into the navigation
    /// data, so navigation reopens the same form.
    /// </summary>
    private void m_dfDisplay_FormSwitched(object sender, EventArgs e)
    {
      NavigationData.FormId = m_viewer.ActualForm.FormVersion;
      NavigationData.ElementId = m_viewer.ActualForm.ElementIdToLoad;
      NavigationData.FormMode = m_viewer.ActualForm.DisplayMode;
    }

    #endregion

    #region Protected methods

    protected virtual void DisplayDataValidationCompleted(object a_sender, DataValidatedEventArgs a_e)
    {
      // The summary message is shown only for the main form, when there is at least one failing
      // error and DisplaingErrorsCount equals the total error count.
      if (a_sender is WebMainForm && (a_e.ErrorList.FailingErrorsCount != 0 && a_e.ErrorList.DisplaingErrorsCount == a_e.ErrorList.Count))
      {
        // The generic unsaved message is used when there is no custom message or no form to
        // evaluate one against. A custom message that is non-null but empty shows nothing.
        if(a_e.Data?.BlockedValidationErrorMessage == null || m_viewer?.ActualForm == null)
        {
          ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowError(FORM_UNSAVED_MESSAGE);
        }
        else if(a_e.Data?.BlockedValidationErrorMessage != null && !a_e.Data.BlockedValidationErrorMessage.IsNullOrEmpty())
        {
          ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowError(a_e.Data.BlockedValidationErrorMessage.GetValue(m_viewer.ActualForm));
        }
      }

      // Only errors not yet shown are reported, and each is then marked Displayed, so a later
      // validation pass over the same list does not repeat them.
      foreach (ControlError l_error in a_e.ErrorList.Where(controlError => controlError.Displayed == false))
      {        
        // Errors raised by the main form or a subform are given an empty control id instead of
        // being tied to a control.
        var l_controlId = l_error.CallingControl is WebMainForm || l_error.CallingControl is WebSubFormControl ? string.Empty : l_error.ControlID;

        if (!String.IsNullOrEmpty(l_error.ValidationError))
        {
          ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowError(l_error.ValidationError, l_controlId);
        }
        
        l_error.Displayed = true;
      }

      // Info messages follow the same rule: each is shown once, then marked as displayed.
      foreach (ControlInfo l_info in a_e.InfoList.Where(controlInfo => controlInfo.Displayed == false))
      {
        ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowInfo(l_info.InfoMessage, l_info.ControlID);
        l_info.Displayed = true;
      }
    }

    protected virtual void a_formViewer_DataSaved(object sender, DataSavedEventArgs e)
    {
      // If the save left no element, nothing happens, including no navigation update.
      if (m_viewer.ActualForm.DataAccess.Element == null)
      {
        return;
      }

      // Stores the saved element's id so later navigation points at the saved record.
      NavigationData.ElementId = m_viewer.ActualForm.DataAccess.Element.Id;
      // With no event data, the default localized success text is shown. Otherwise the custom
      // message is shown only if it is neither empty nor default, and no message appears when it
      // is.
      if (e.Data == null)
      {
        ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowInfoOnlyOnce(Application.Contracts.Localization.DataHasBeenSuccessfullySaved, this);
      }
      else if (!e.Data.SaveSucceededMessage.IsNullOrEmptyOrDefault())
      {
        ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowInfoOnlyOnce(e.Data.SaveSucceededMessage.GetValue(m_viewer.ActualForm), this);
      }
    }

    protected virtual void a_formViewer_RelationElementDeleted(object sender, FieldRelationDataEventArgs e)
    {
      if (!e.UserAnnouncement.IsNullOrEmptyOrDefault())
      {
        ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowInfo(e.UserAnnouncement.GetValue(e.CallingControl));
      }
    }

    protected virtual void a_formViewer_RelationElementChanged(object sender, FieldRelationDataEventArgs e)
    {
      if (!e.UserAnnouncement.IsNullOrEmptyOrDefault())
      {
        ObjectBuilder.GetInstance<IFormMessagePresenter>().ShowInfo(e.UserAnnouncement.GetValue(e.CallingControl));
      }
    }

    /// <summary>
    /// This handler is empty; derived classes may override it.
    /// </summary>
    protected virtual void a_formViewer_DataSavingError(object sender, DataSavingErrorEventArgs e)
    {
    }

    protected object GetListParentId(IParentProvider a_listControl)
    {
      object l_parentId;

      // ParentId is read as an int parsed from a string or as a boxed int. For example, "17" gives
      // 17, 5 gives 5, and "abc" or any other type falls through to null.
      if (int.TryParse(a_listControl.ParentId as string ?? string.Empty, out int parentId))
        l_parentId = parentId;
      else if (a_listControl.ParentId is int)
        l_parentId = a_listControl.ParentId;
      else
        l_parentId = null;

      if (l_parentId == null)
      {
        // Falls back to the form's element id, or 0 with no form or no element, unless an enclosing
        // portlet supplies its own parent.
        l_parentId = m_viewer.ActualForm != null && m_viewer.ActualForm.DataAccess.Element != null ? m_viewer.ActualForm.DataAccess.Element.Id : 0;
        Control l_control = a_listControl.Parent;

        // Walks up the parents until the enclosing WebMainForm. The first portlet on the way whose
        // ParentElementID is not -1 replaces the fallback id.
        while (true)
        {
          if (l_control is WebMainForm)
          {
            break;
          }

          var l_portletForm = l_control as WebPortlet;

          if (l_portletForm != null)
          {
            if (l_portletForm.ParentElementID != -1)
            {
              l_parentId = l_portletForm.ParentElementID;
              break;
            }
          }

          l_control = l_control.Parent;
        }
      }

      return l_parentId;
    }

    #endregion

    #region IDynamicContextProvider

    /// <summary>
    /// Returns a list context only for List instances; any other object yields null.
    /// </summary>
    public DynamicContext GetContext(object a_instance)
    {
      List list = a_instance as List;

      return list == null ? null : PrepareContext(a_instance, list);
    }

    #endregion

    #region IMessageContainer

    /// <summary>
    /// Holds the texts already shown through ShowInfoOnlyOnce during this connector's lifetime.
    /// </summary>
    public List<string> Messages { get; } = new List<string>();

    #endregion
  }

  public static class FormMessagePrezenterExtension
  {
    /// <summary>
    /// Shows the message only when it is not already in the container, then records it. Saving
    /// twice with the same success text therefore shows it once, compared by string equality.
    /// </summary>
    public static void ShowInfoOnlyOnce(this IFormMessagePresenter a_presenter, string a_message, IMessageContainer a_container)
    {
      if (!a_container.Messages.Contains(a_message))
      {
        a_presenter.ShowInfo(a_message);
        a_container.Messages.Add(a_message);
      }
    }
  }
}
