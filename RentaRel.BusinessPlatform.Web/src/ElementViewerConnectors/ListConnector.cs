/*
 * Connects a standalone list to the actions configured for it. ConnectElement stores the list and
 * the navigation control, makes this connector the list's context provider and subscribes four
 * handlers. Each handler checks that the calling control is a list, builds a ListExecutionContext
 * through PrepareContext, and then invokes either the list definition's action or the event's
 * handler. ConnectElement must run before any list event fires, because PrepareContext reads both
 * stored fields.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
using RentaRel.BusinessPlatform.Lists.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Core;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.Web.ElementViewerConnectors
{
  /// <summary>
  /// Wires a standalone list's events to its configured actions. Form-related context is always
  /// null here.
  /// </summary>
  [ApplicationServiceExport]
  [PlatformServiceMetadata(PlatformElementType.Web, typeof(IElementViewerConnector<List, ListNavigationData>))]
  public class ListConnector : IElementViewerConnector<List, ListNavigationData>, IDynamicContextProvider
  {
    #region Private

    /// <summary>
    /// Set by ConnectElement and null until then, so a context built before connecting would throw.
    /// </summary>
    private List m_list;
    /// <summary>
    /// Supplies both the page and the navigation control for every context this connector builds.
    /// </summary>
    private UCBaseControl m_navagationControl;

    #endregion

    #region Public methods

    public void ConnectElement(List a_elementViewer, UCBaseControl a_navigationControl, ListNavigationData a_displayInfo)
    {
      m_list = a_elementViewer;
      // Being the context provider lets the list ask GetContext for a context outside these
      // events.
      m_list.ContextProvider = this;
      m_navagationControl = a_navigationControl;     

      a_elementViewer.ListPreRenderStart += ElementViewerOnListPreRenderStart;
      // Navigable clicks go through the handler carried by the event, not through an action from
      // the list definition.
      a_elementViewer.NavigableClick += HandleListDynamicHandler;
      a_elementViewer.ResetStart += ElementViewerOnResetStart;
      a_elementViewer.ResetEnd += ElementViewerOnResetEnd;
    }
    
    /// <summary>
    /// Fires before the list renders and runs the list definition's pre-render action, if one is
    /// configured.
    /// </summary>
    private void ElementViewerOnListPreRenderStart(object a_sender, ActionDataEventArgs a_actionDataEventArgs)
    {
      var l_list = a_actionDataEventArgs.CallingControl as List;

      if (l_list == null)
      {
        return;
      }

      var l_listPreRenderStart = l_list.ListDefinition.ListPreRenderStart;

      // Both checks are needed: an action can be present but empty, and then nothing runs.
      if (l_listPreRenderStart != null && !l_listPreRenderStart.IsNullOrEmpty())
      {
        l_listPreRenderStart.Invoke(PrepareContext(a_sender, l_list));
      }
    }

    private void ElementViewerOnResetEnd(object a_sender, ActionDataEventArgs a_actionDataEventArgs)
    {
      var l_list = a_actionDataEventArgs.CallingControl as List;

      // A non-list caller gives a null action, so nothing runs.
      var resetEnd = l_list?.ListDefinition.ResetEnd;

      if (resetEnd != null && !resetEnd.IsNullOrEmpty())
      {
        resetEnd.Invoke(PrepareContext(a_sender, l_list));
      }
    }

    /// <summary>
    /// Returns early for a non-list caller, while ResetEnd does the same by using a
    /// null-conditional lookup.
    /// </summary>
    private void ElementViewerOnResetStart(object a_sender, ActionDataEventArgs a_actionDataEventArgs)
    {
      var l_list = a_actionDataEventArgs.CallingControl as List;

      if (l_list == null)
      {
        return;
      }

      var resetStart = l_list.ListDefinition.ResetStart;

      if (resetStart != null && !resetStart.IsNullOrEmpty())
      {
        resetStart.Invoke(PrepareContext(a_sender, l_list));
      }
    }

    /// <summary>
    /// Protected and virtual, so a subclass can change how clicks are handled.
    /// </summary>
    protected virtual void HandleListDynamicHandler(object a_sender, ActionDataEventArgs a_e)
    {
      List l_list = a_e.CallingControl as List;

      if (l_list != null)
      {
        // A click without a handler does nothing.
        a_e.Handler?.Invoke(PrepareContext(a_sender, l_list));
      }
    }

    /// <summary>
    /// Selection and count come from the connected list, not from the calling control. The parent
    /// id is passed on unchanged.
    /// </summary>
    private ListExecutionContext PrepareContext(object a_sender, List a_listControl)
    {
      // CurrentPage is taken from the navigation control rather than the list, and no calling
      // control or button is set, unlike the form connector's list contexts.
      return new ListExecutionContext()
      {
        CurrentListGuid = a_listControl.ListId,
        CurrentPage = m_navagationControl.Page,
        ListViewer = m_list,
        NavigationControl = m_navagationControl,
        ParentId = a_listControl.ParentId,
        SelectedElements = m_list.SelectedElements,
        NumberOfElements = m_list.NumberOfElements,
        Sender = a_sender,
        Form = null
      };
    }
    #endregion

    #region IDynamicContextProvider

    public DynamicContext GetContext(object a_instance)
    {
      // Unlike the form connector, a non-list instance throws InvalidCastException here instead of
      // returning null.
      return PrepareContext(a_instance, (List)a_instance);
    }

    #endregion
  }
}
