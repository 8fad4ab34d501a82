/*
 * Wraps an ASP.NET CheckBox as a child control and sends its label and checked state to the
 * client-side kendoCheckBox initializer, using the inner checkbox's client ID as this control's
 * ID.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {

  public class KendoCheckBoxControl : KendoBaseControl {

    public string Label { get; set; }

    protected CheckBox InnerControl;

    public KendoCheckBoxControl()
    {
      InnerControl = new CheckBox();
    }

    protected override Dictionary<string, object> ControlArguments
    {
      get {
        // A new dictionary is built on each read, so the checked value matches the inner checkbox
        // at the moment the arguments are requested.
        return new Dictionary<string, object> {
          { "label", Label },
          { "checked", InnerControl.Checked }
        };
      }
    }

    protected override string InitializationJavaScriptFunction => "kendoCheckBox";

    protected override bool ShouldRenderTags => false;

    public override string ClientID => InnerControl.ClientID;

    #region Overrides of Control

    protected override void OnInit(System.EventArgs e)
    {
      // The inner checkbox is added before base initialization, so it is already in the control
      // tree when the rest of the page lifecycle runs.
      this.Controls.Add(InnerControl);
      base.OnInit(e);
    }
    #endregion
  }
}
