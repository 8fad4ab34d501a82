using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
  /// <summary>
  /// Rules must hold raw script values such as regular expressions, or the client gets strings
  /// instead.
  /// </summary>
  public class KendoMaskedControl : KendoTextBoxControl
  {
    public string Mask { get; set; }

    public string Pattern { get; set; }

    /// <summary>
    /// KendoUI wants to see definitions in JavaScript code like this: {"rule":/[a-z]/i}
    /// So please avoid conversion from C# to JavaScript for Regular expressions: arr["rule"] = "/[a-z]/i" 
    /// Use arr["rule"] = new JRaw("/[a-z]/i") instead.
    /// </summary>
    public Dictionary<string, object> Rules { get; set; }

    protected override string InitializationJavaScriptFunction => "kendoArchMaskedTextBox";

    protected override Dictionary<string, object> ControlArguments
    {
      get
      {
        return new Dictionary<string, object>
        {
          { "mask", Mask },
          { "rules", Rules }
        };
      }
    }


  }
}
