/*
 * A Kendo complex text box whose SignsNumberPatternText starts as "{1}/{0}", carrying MaskMode and
 * SetAutoCompleteOff flags for other code to read.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView
{
  using Common.Web.Controls.WebControls.KendoWrappers;

  public class StringTextBoxView : KendoComplexTextBoxControl
  {
    private const string NORMAL_MODE = @"{1}/{0}";

    public StringTextBoxView()
    {
      SignsNumberPatternText = NORMAL_MODE;
    }
    
    public bool MaskMode { get; set; }
    
    public bool SetAutoCompleteOff { get; set; }
  }
}
