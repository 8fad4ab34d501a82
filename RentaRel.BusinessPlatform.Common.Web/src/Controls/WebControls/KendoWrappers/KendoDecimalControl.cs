/*
 * A numeric text box whose client configuration follows DecimalPrecision: format, decimals and
 * step are all derived from it, unless KendoFormat replaces the format. Before the base pre-render
 * runs, it adds the k-numeric class.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
  public class KendoDecimalControl : KendoTextBoxControl
  {

    public int DecimalPrecision { get; set; }

    public int MaxDecimalPrecision { get; set; } 

    public int MaxScale { get; set; }

    public int Precision { get; set; }

    public bool ShowSpinners { get; set; }

    public string KendoFormat { get; set; }

    protected override string InitializationJavaScriptFunction => "kendoNumericTextBox";

    /// <summary>
    /// Override this method to pass new arguments to the KendoUI/MVC object.
    /// </summary>
    protected override Dictionary<string, object> ControlArguments
    {
      get
      {
        // With DecimalPrecision 2 and no KendoFormat, this gives format "n2", decimals 2 and step
        // 0.5. With precision 0 it gives format "n0" and step 1.0.
        return new Dictionary<string, object>
        {
          { "format", KendoFormat??($"n{DecimalPrecision}") },
          { "decimals", DecimalPrecision },
          { "step", DecimalPrecision>0 ? 0.5 : 1.0 },
          { "restrictDecimals", true },
          { "spinners", ShowSpinners }
        };
      }
    }


    protected override void OnPreRender(EventArgs e)
    {
      AddClass("k-numeric");
      base.OnPreRender(e);
    }





  }
}
