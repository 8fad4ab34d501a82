using System;
using System.Web.UI;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// A validator set from code: it joins the page's validators, so its message shows in the
  /// validation summary when IsValid is false.
  /// </summary>
  public class InformationValidator : Control, IValidator
  {
    public InformationValidator(VALIDATOR_TYPE a_type)
    {
      Type = a_type;
    }

    public VALIDATOR_TYPE Type { get; }

    public string ErrorMessage { get; set; }

    public bool IsValid { get; set; } = true;

    public void Validate()
    {
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Page.Validators.Add(this);
    }
  }
}
