/*
 * A filter field that reads a value from a masked Kendo input and turns it into query restrictions
 * on FilterColumn. BuildControlTree creates the masked control and registers a render delegate
 * that outputs just that control. DoSetUpSpecific reads the input type and compare operator from
 * the flavour, and the input type drives how UserInput converts text. Under AutoRun, values come
 * from AutoRunInput instead of the control. DoModifyQuery adds an OR of two LIKE restrictions: the
 * entered text as given and the same text without hyphens.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
  public class ZipCodeField : StandardField
  {
    public bool ConvertToInputType { get; set; } = true;

    protected KendoMaskedControl ZipCode;
    public bool AddColumnWhenNotEmpty { get; set; }

    public Restrict.OP CompareOperator { get; set; }

    public string Text
    {
      get => ZipCode.Text;
      set => ZipCode.Text = value;
    }

    public ZipCodeField(StandardFieldFlavour ffFlavour)
      : base(ffFlavour)
    {
    }

    /// <summary>
    /// With AutoRun, yields the auto-run value as a quoted script literal, or '' when it is null;
    /// otherwise yields script that reads the rendered input's value by its client ID.
    /// </summary>
    public override string JavaScriptInputValue =>
      AutoRun
        ? (AutoRunInput == null ? "''" : "'" + AutoRunInput.ToString() + "'")
        : "document.getElementById('" + ZipCode.ClientID + "').value";

    public override object UserInput
    {
      get => ConvertUserInput(AutoRun ? AutoRunInput?.ToString() : ZipCode.Text);
      set => ZipCode.Text = (string) value;
    }

    public InputTypeDef InputType { get; set; }

    protected override object ConvertUserInput(string input)
    {
      // Returns the raw string when conversion is turned off or no input type was set up;
      // otherwise InputType.ConvertValue decides the result.
      return !ConvertToInputType || InputType == null ? (object) input : InputType.ConvertValue(input);
    }

    protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
    {
      InputType = InputTypeDef.Create(new TypeBasedCreationArgs(((ZipCodeFieldSpecificFlavour) flavour).InputType));
      CompareOperator = ((ZipCodeFieldSpecificFlavour) flavour).CompareOperator;
    }

    public override bool Validate(List<string> errors, List<string> warnings)
    {
      return true;
    }

    public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
    {
      object o = UserInput;
      // Null or empty input adds no restriction at all.
      if (string.IsNullOrEmpty((string) o))
        return;
      var op = Restrict.OP.SQL_LIKE;
      // For example, "12-345" also yields "12345", so the OR matches stored values written with or
      // without the hyphen.
      var input1 = ((string) o).Replace("-", "");
      var restricts = new List<Restrict>()
      {
        new Restrict(FilterColumn, o, op),
        new Restrict(FilterColumn, input1, op)
      };
      newRestricts.Add(new ComplexRestrict(ComplexRestrict.OP_REL.OP_OR, restricts));
    }

    public override void
      ModifyColumns(FlavouredObjectCollection<ColumnDefinition, ColumnDefinition> columns)
    {
      base.ModifyColumns(columns);
      // Checks the posted form value by UniqueID, so the column is added only when the request's
      // form carries non-empty text for this input.
      if (!AddColumnWhenNotEmpty ||
          string.IsNullOrEmpty(Request.Form[ZipCode.UniqueID]))
        return;
      columns.Add(new WebColumnDefinition
      {
        Column = FilterColumn
      });
    }

    public override List<string> GetTabOrderSortedControlIds()
    {
      return new List<string>()
      {
        ZipCode.ClientID
      };
    }

    public override Dictionary<string, object> JsonValue => new Dictionary<string, object>()
    {
      ["value"] = ZipCode.JavaScriptValue
    };

    public override void SetValue(Filter filter)
    {
      ZipCode.Text = (string) filter.Value;
    }

    private void BuildControlm_tbInput()
    {
      // The control is hidden under AutoRun, where values come from AutoRunInput instead.
      ZipCode = new KendoMaskedControl
      {
        Mask = "00-000",
        ID = nameof (ZipCode),
        Text = DefaultInput == null ? string.Empty : (string) DefaultInput,
        Visible = !AutoRun
      };
    }

    protected override void BuildControlTree()
    {
      BuildControlm_tbInput();
      AddParsedSubObject(ZipCode);
      SetRenderMethodDelegate(RenderControl);
    }

    private void RenderControl(HtmlTextWriter output, Control parameterContainer)
    {
      // Controls[0] is ZipCode, the single control added in BuildControlTree.
      parameterContainer.Controls[0].RenderControl(output);
    }
  }
}
