/*
 * The panel for one repeating list element. It wraps a WebPortlet bound to that element's data and
 * owns the element's DeleteButton. During PreRender it evaluates ShowDeleteButton and CanRemove
 * with the portlet as the current formula context. It places the delete button in the header, the
 * right column or the footer. When the portlet shares the form's data access, it rebinds the
 * portlet's data source to the panel's current list index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.DynamicLogicSupport;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls.Buttons;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
  public sealed class RecurrentElementPanel : RecurrentElementBasePanel, INamingContainer, IShouldBeRendered
  {
    internal WebPortlet MyRecurrentElement { get; set; }

    public DeleteButton MyDeleteButton { get; set; }

    public bool ShowDeleteButton { get; private set; }

    public bool CanRemove { get; private set; }

    /// <summary>
    /// The first sub-form found is cached; a missing one is looked up again on each access.
    /// </summary>
    internal WebSubFormControl SubForm => _subForm ?? (_subForm = MyRecurrentElement.ControlList.OfType<WebSubFormControl>().FirstOrDefault());
    private WebSubFormControl _subForm;

    private IFormulaValueContext FormulaValueContext => MyRecurrentElement;

    /// <summary>
    /// With no portlet the panel counts as renderable.
    /// </summary>
    public bool ShouldBeRendered => MyRecurrentElement?.Visible ?? true;

    public RecurrentElementPanel(
      ComplexControlDefinition a_recurrentElementDefinition,
      WebHorizontalListControl a_list,
      IDataElement a_element = null,
      int a_elementStartIndex = 0) : base(a_list)
    {
      MyRecurrentElement = new WebPortlet(a_recurrentElementDefinition)
      {
        ParentContainer = a_list
      };
      // The start index is written with the invariant culture, so 3 becomes "3".
      Attributes["data-pidx"] = a_elementStartIndex.ToString(CultureInfo.InvariantCulture);
      MyRecurrentElement.DataSourceInitializers.Add(new DataSourceInitializationInfo(a_list.ListMarkerIndex, a_elementStartIndex));
      // Without an explicit element, the parent element is resolved through the list's data access
      // from its main data source.
      var parentElement = a_element ?? a_list.DataAccess.GetDescendant<IDataElement>(MyRecurrentElement, MyList.MainDataSource, MyRecurrentElement);
      MyRecurrentElement.ParentElement = parentElement;
      MyRecurrentElement.ParentElementID = parentElement.Id;
      MyRecurrentElement.SetDataProxy(parentElement);
      Controls.Add(MyRecurrentElement);
      // Only created here; it is placed in a container during PreRender.
      MyDeleteButton = new DeleteButton(this);
    }

    protected override void OnPreRender(EventArgs a_e)
    {
      // The portlet is made the current control first, so the formulas below are evaluated for
      // this element.
      FormulaValueContext.Configuration.SetData("CurrentControl", FormulaValueContext);
      ShowDeleteButton = MyList.ShowDeleteButton.GetValueOrDefault(FormulaValueContext, false);
      MyRecurrentElement.CssClass = string.Join(" ", MyRecurrentElement.CssClass, "a-repeatable-element");
      switch (MyList.DeleteButtonLocation)
      {
        case DeleteButtonLocations.Header:
          if (ShowDeleteButton && MyRecurrentElement.HeaderControl != null)
          {
            // AddAt(0) puts the delete button before any other header tools.
            MyRecurrentElement.ToolsPanel.Controls.AddAt(0, MyDeleteButton);
          }
          break;
        case DeleteButtonLocations.Right:
          var valueForErrorMessage = MyList.ShowDeleteButton as ConstantValue<bool>;
          // The right column is skipped only when ShowDeleteButton is the constant false. With a
          // formula, rows where it evaluates false get a hidden DummyDeleteButton, so rows still
          // line up.
          if (valueForErrorMessage == null || valueForErrorMessage.Constant)
          {
            MyRecurrentElement.CssClass = string.Join(" ", MyRecurrentElement.CssClass, "portlet-tools-column");
            MyRecurrentElement.MainPanel.Controls.Add(ShowDeleteButton ? MyDeleteButton : (Control)new DummyDeleteButton(this));
          }
          break;
        case DeleteButtonLocations.BottomStatic:
          if (ShowDeleteButton)
          {
            MyRecurrentElement.FooterControl.Controls.Add(MyDeleteButton);
          }
          break;
      }

      //This delegate is needed because client id of MyDeleteButton is generated at a later stage. 
      //Thus thiscollection has to be recalculated before rendering, but after client ids are calculated
      MyRecurrentElement.SetExternalSortedIdsCollection(
        () => new List<string> { MyDeleteButton.ClientID }
      );
      // The data source is bound again using ListIndex rather than the start index the constructor
      // used.
      if (MyRecurrentElement.DataAccess == MyRecurrentElement.Form.DataAccess)
      {
        MyRecurrentElement.DataSourceInitializers.Add(new DataSourceInitializationInfo(MyList.ListMarkerIndex, this.ListIndex));
        var parentElementID = MyRecurrentElement.DataAccess.GetDescendant<IDataElement>(MyRecurrentElement, MyList.MainDataSource, MyRecurrentElement);
        MyRecurrentElement.ParentElement = parentElementID;
        MyRecurrentElement.ParentElementID = parentElementID.Id;
        MyRecurrentElement.SetDataProxy(parentElementID);
      }
      base.OnPreRender(a_e);
      // Computed after base PreRender; DeleteButton reads it later, in PreRenderComplete.
      CanRemove = MyList.CanRemoveElement.GetValueOrDefault(FormulaValueContext, true);
    }
  }
}
